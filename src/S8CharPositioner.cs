/*
 * A clickable spot in Scene8. On release it walks the current player to the birdhouse or truck
 * point, as keyLoc selects; on press it shows a short tap popup at the pointer. Player references
 * start from the Player tag in Start. They then follow CharacterSwitcher's OnSwitchPlayer event or
 * a SetCharacter call.
 */
using UnityEngine;

public class S8CharPositioner : MonoBehaviour
{
	public PositionKey keyLoc;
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
			// Unsubscribing first keeps this handler on the event at most once.
			CharacterSwitcher.Instance.OnSwitchPlayer -= OnSwitchPlayer;
			CharacterSwitcher.Instance.OnSwitchPlayer += OnSwitchPlayer;
		}
	}

	private void OnMouseDown()
	{
		// The first press only sets the flag. A press while a popup is still shown destroys that
		// popup first, and either way a new one is created.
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
		// Returns unless the first collider under the pointer is this object's own.
		if (hit.collider != transform.collider2D)
			return;

		// Any keyLoc other than these two makes the release do nothing.
		if (keyLoc == PositionKey.BehindBirdhouse)
		{
			// Scene8 supplies the birdhouse or truck x for the current player; only x changes.
			player.WalkTo(new Vector3(scene.GetBirdhousePoint(playerT.gameObject), playerT.position.y, playerT.position.z));
		}
		else if (keyLoc == PositionKey.BehindTruck)
		{
			player.WalkTo(new Vector3(scene.GetTruckPoint(playerT.gameObject), playerT.position.y, playerT.position.z));
		}
	}

	private void Popup()
	{
		Vector3 touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Flattened to z = 0 so the popup lies on the same plane whatever depth the camera gives.
		touchPosition.z = 0;
		tapGameObject = Instantiate(tapPopup, touchPosition, Quaternion.identity) as GameObject;
		
		// Two 0.2 s tweens, grow then shrink; the popup is destroyed and the flag reset only when
		// the shrink ends.
		LeanTween.scale(tapGameObject, Vector2.one, 0.2f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate() {
			
			LeanTween.scale(tapGameObject, Vector2.zero, 0.2f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate() {
				
				_popupAppeared = false;
				Destroy(tapGameObject);
			};
		};        
	}
	
	private void OnSwitchPlayer(GameObject newPlayer)
	{
		// The previous player references are kept when the event passes null.
		if (newPlayer != null)
		{
			player = newPlayer.GetComponent<Movement>();
			playerT = newPlayer.transform;
			
			storyBubble = player.transform.FindChild("StoryBubble").gameObject;
			storyAnimator = storyBubble.GetComponentInChildren<tk2dSpriteAnimator>();
		}
	}

	/// <summary>
	/// The Movement and the transform used for the target's point, y and z are both replaced.
	/// </summary>
	public void SetCharacter(GameObject target)
	{
		player = target.GetComponent<Movement>();
		playerT = target.transform;
	}
	
	private void OnDestroy()
	{
		scene = null;
		player = null;
		playerT = null;
		storyBubble = null;
		storyAnimator = null;
	}
}
