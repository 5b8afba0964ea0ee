/*
 * A clickable spot in Scene8. A release on it sends the current player walking to the birdhouse
 * point, and a press shows a short tap popup at the pointer. The player, its transform and its
 * StoryBubble are found by tag in Start. They are replaced when CharacterSwitcher raises
 * OnSwitchPlayer, so later clicks move the newly switched character.
 */
using UnityEngine;

public class S8BirdhouseCharPositioner : MonoBehaviour 
{
	public Object tapPopup;
	
	private GameObject tapGameObject;
	private Scene8 scene;
	private Movement player;
	private Transform playerT;

	private GameObject storyBubble;
	private tk2dSpriteAnimator storyAnimator;
	
	private bool _popupAppeared = false;

	private void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player").gameObject.GetComponent<Movement>();
		playerT = player.transform;
		scene = GameObject.FindGameObjectWithTag("StageMaster").gameObject.GetComponent<InteractionBase>() as Scene8;
		
		storyBubble = playerT.FindChild("StoryBubble").gameObject;
		storyAnimator = storyBubble.GetComponentInChildren<tk2dSpriteAnimator>();

		if (CharacterSwitcher.Instance != null)
		{
			// Removing before adding keeps this handler subscribed at most once for this instance.
			CharacterSwitcher.Instance.OnSwitchPlayer -= OnSwitchPlayer;
			CharacterSwitcher.Instance.OnSwitchPlayer += OnSwitchPlayer;
		}
	}

	private void OnMouseDown()
	{
		// A press while a popup is still up destroys the old popup before making a new one.
		if (!_popupAppeared)
		{
			_popupAppeared = true;
		}
		else
		{
			Destroy(tapGameObject);
		}
		Popup();
	}

	private void OnMouseUp()
	{
		var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		// Walks only when the first collider under the pointer is this object's own.
		if (hit.collider != transform.collider2D)
			return;
		
		// Scene8 supplies the target x for the current player; y and z stay as they are.
		player.WalkTo(new Vector3(scene.GetBirdhousePoint(playerT.gameObject), playerT.position.y, playerT.position.z));
	}

	private void Popup()
	{
		Vector3 touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// z is zeroed so the popup sits on the z = 0 plane, whatever depth the camera gives.
		touchPosition.z = 0;
		tapGameObject = Instantiate(tapPopup, touchPosition, Quaternion.identity) as GameObject;
		
		// The popup grows to full scale over 0.2 s, then shrinks to zero over 0.2 s; only after
		// that is it destroyed and the flag cleared.
		LeanTween.scale(tapGameObject, Vector2.one, 0.2f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate() {
			
			LeanTween.scale(tapGameObject, Vector2.zero, 0.2f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate() {
				
				_popupAppeared = false;
				Destroy(tapGameObject);
			};
		};        
	}
	
	private void OnSwitchPlayer(GameObject newPlayer)
	{
		// A null player is ignored, and the previous references stay.
		if (newPlayer != null)
		{
			player = newPlayer.GetComponent<Movement>();
			playerT = newPlayer.transform;
			
			storyBubble = player.transform.FindChild("StoryBubble").gameObject;
			storyAnimator = storyBubble.GetComponentInChildren<tk2dSpriteAnimator>();
		}
	}

	/// <summary>
	/// SetCharacter replaces the Movement and playerT; the bubble keeps pointing at the previous
	/// character.
	/// </summary>
	public void SetCharacter(GameObject target)
	{
		player = target.GetComponent<Movement>();
		playerT = target.transform;
	}
	
	private void OnDestroy()
	{
		player = null;
		playerT = null;
		storyBubble = null;
		storyAnimator = null;
	}
}
