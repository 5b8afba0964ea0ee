using UnityEngine;

public class MovementCoordinates : MonoBehaviour
{
	public Object tapPopup;
	GameObject tapGameObject;

	Movement player;
	GameObject storyBubble;
	tk2dSpriteAnimator storyAnimator;

	/// <summary>
	/// Counts as alive from the first press until the shrink tween finishes.
	/// </summary>
	bool _popupAppeared = false;	// True while tapGameObject is alive
	
	// Use this for initialization
	void Start ()
	{
		//Set references
		player = GameObject.FindGameObjectWithTag("Player").gameObject.GetComponent<Movement>();

		if(storyBubble == null && player.transform.FindChild("StoryBubble") != null)
		{
			storyBubble = player.transform.FindChild("StoryBubble").gameObject;
			storyAnimator = storyBubble.GetComponentInChildren<tk2dSpriteAnimator>();
		}

		// Initialize event that carries OnSwitchPlayer events.
		if(CharacterSwitcher.Instance != null)
		{
			// Removing before adding keeps one subscription even if Start runs again.
			CharacterSwitcher.Instance.OnSwitchPlayer -= OnSwitchPlayer;
			CharacterSwitcher.Instance.OnSwitchPlayer += OnSwitchPlayer;
		}
	}

	void OnDestroy()
	{
		player = null;

		storyBubble = null;
		storyAnimator = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetMouseButton(0)) //touch 1
		{	
			// A zero-direction ray only hits colliders under the tap point.
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

			//Check if ray-cast collides with the walkable area/collider
			if(hit.collider == GetComponent<Collider2D>())
			{
				// If the story animation has not yet been skipped (skipping will disable en-route acorns), 
				// Skip story animation when pressed.
				if(storyBubble != null && storyBubble.activeSelf && storyAnimator.IsPlaying(storyAnimator.CurrentClip))
				{
					player.enabled = false; // Prevent ExternalActionHandler from calling WalkTo()
					SkipBubbleAnimation.Instance.SkipAnimation();
					player.WalkTo(Camera.main.ScreenToWorldPoint(Input.mousePosition));
				}
				else
				{
					player.WalkTo(Camera.main.ScreenToWorldPoint(Input.mousePosition));
				}
			}
		}
	}
	
	void OnMouseDown() // Dragging
	{
		if(_popupAppeared == false)
		{
			_popupAppeared = true; // Turn gameObject alive flag
		}
		else
		{
			// A new press replaces the previous popup instead of stacking them.
			Destroy(tapGameObject);
		}
		Popup();
	}
	
	void Popup()
	{
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pos.z = 0; // Force z to 0
		tapGameObject = (GameObject) Instantiate(tapPopup, pos, Quaternion.identity);
		
		// Pop big then shrink to nothing and destroy
		LeanTween.scale(tapGameObject, Vector2.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
		{
			LeanTween.scale(tapGameObject, Vector2.zero, 0.2f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
			{
				_popupAppeared = false; // Turn gameObject dead flag
				Destroy(tapGameObject);
			});
		});
	}


	/// <summary>
	/// Called when the player is switched when Character Switcher is used
	/// </summary>
	/// <param name="newPlayer">New player.</param>
	void OnSwitchPlayer(GameObject newPlayer)
	{
		if(newPlayer != null)
		{
			player = newPlayer.GetComponent<Movement>();
		
			Transform bubbleTransform = player.transform.FindChild("StoryBubble");
			storyBubble = bubbleTransform != null ? bubbleTransform.gameObject : null;
			
			if(storyBubble != null) // Usually Story Bubble will be null in the second half of the game
			{
				storyAnimator = storyBubble.GetComponentInChildren<tk2dSpriteAnimator>();
			}
		}
	}

	public void SetCharacter(GameObject target)
	{
		player = target.GetComponent<Movement>();
	}
}
