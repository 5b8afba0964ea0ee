/*
 * Moves a bird between roof, fence and floor spots, one step per click or TapBluebird call,
 * through FlyToNextPosition. From the roof it goes to the fence unless EnableFloor has been
 * called. In that case it flies to the floor and plays a cutscene with input blocked: the camera
 * pans, the bowl's water clip plays, and an emoticon scales in and out before the camera, input
 * and buttons are handed back. From the fence it returns to the roof; from the floor it plays the
 * ball-grab clip. The collider goes off at the start of each move, and the landing callbacks for
 * fence and roof moves turn it back on.
 */
using UnityEngine;

public class S5Bluebird : MonoBehaviour 
{
	/// <summary>
	/// The values _location takes, also returned by GetBluebirdLocation.
	/// </summary>
	public const int ROOF = 0;
	public const int FENCE = 1;
	public const int FLOOR = 2;

	public GameObject stageMaster, _bluebirdButtonBtm, _bluebirdButtonTop;
	public GameObject bowl;
	public GameObject emoticonParent;
	/// <summary>
	/// When true, the next flight from the roof goes to the floor instead of the fence.
	/// </summary>
	public bool _floor = false;
	private int _location = ROOF;
	private tk2dSprite sprite;
	private tk2dSpriteAnimator animator;
	
	/// <summary>
	/// The z the bird is given just before the fly-to-floor clip.
	/// </summary>
	private int _floorLayer = 2;

	private void Start() 
	{
		sprite = GetComponent<tk2dSprite>();
		animator = GetComponent<tk2dSpriteAnimator>();
	}
	
	private void OnMouseUp() 
	{
		var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		// Returns when the first collider under the pointer belongs to another object, so a click
		// on an overlapping object doesn't move the bird. A miss, where the collider is null,
		// still goes ahead.
		if (hit.collider != null && hit.transform.gameObject != gameObject)
			return;
		
		FlyToNextPosition();
	}

	public void EnableFloor()
	{
		_floor = true;
	}

	public void TapBluebird()
	{
		// The collider is off during a flight, so a tap can't start a second flight mid-animation.
		if (GetComponent<BoxCollider2D>().enabled)
		{
			FlyToNextPosition();
		}
	}

	private void FlyToNextPosition()
	{
		GetComponent<BoxCollider2D>().enabled = false;
		
		AudioController.Play("S5_BluebirdChirp");
		
		switch(_location)
		{
		case ROOF:
			if (_floor)
			{
				_location = FLOOR;
				
				AudioController.Play("S5_BluebirdRoofToFloor");
				
				UIHandler ui = stageMaster.GetComponent<UIHandler>();
				InteractionBase scene = stageMaster.GetComponent<InteractionBase>();
				ui.SetVisible(false);
				scene.HideFloorButtonsOnLevel(1);
				
				InputBlocker blocker = new InputBlocker();
				blocker.BlockAllInput();
				
				// Tracking is turned off so the tween owns the camera's x; the last callback turns
				// tracking back on.
				Camera.main.GetComponent<CameraTracker>().enabled = false;
				LeanTween.moveX(Camera.main.gameObject, 171.0679f, 2f).setEase(LeanTweenType.easeOutQuad);
				
				GetComponent<BoxCollider2D>().enabled = false;
				
				transform.position = new Vector3(transform.position.x, transform.position.y, _floorLayer);
				animator.Play("S5_BirdFlyToFloor");
				// The landing callback snaps the bird to the floor spot and clears itself. It then
				// starts the bowl clip, whose completion starts the emoticon tweens.
				animator.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
					
					sprite.FlipX = true;
					transform.position = new Vector3(171.0679f, -674.6699f, transform.position.z);
					animator.Play("S5_BirdIdle");
					animator.AnimationCompleted = null;
					
					bowl.GetComponent<tk2dSpriteAnimator>().Play("S5_BowlWaterDriesUp");
					bowl.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e) {
						
						// The emoticon grows over 0.2 s after a 2 s delay, then shrinks over 0.3 s
						// after another 2 s. Only then are the scene, buttons, camera and input
						// restored.
						LeanTween.scale(emoticonParent, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(2f).onComplete = delegate() {
							
							LeanTween.scale(emoticonParent, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad).setDelay(2f).onComplete = delegate() {
								
								scene.RequestReinstate(true);
								
								_bluebirdButtonBtm.GetComponent<HitButton>().SetCondition(true);
								
								GameObject player = GameObject.FindGameObjectWithTag("Player");
								// The camera eases back to the player's x over 1 s, and tracking
								// resumes.
								LeanTween.moveX(Camera.main.gameObject, player.transform.position.x, 1f).setEase(LeanTweenType.easeOutQuad);
								Camera.main.GetComponent<CameraTracker>().enabled = true;
								
								// The closure captures the blocker created above, so the same
								// instance that blocked input unblocks it.
								blocker.Unblock();
								
								_bluebirdButtonTop.GetComponent<HitButton>().SetCondition(false);
								scene.ShowFloorButtonsOnLevel(1);
							};
						};
						
						// Cleared once the tween chain is set up, so the bowl clip's completion
						// runs this only once.
						bowl.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
					};
				};  
			}
			else
			{
				_location = FENCE;
				
				AudioController.Play("S5_BluebirdRoofToFence");
				
				animator.Play("S5_BirdFlyToFence");                  
				animator.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
					
					sprite.FlipX = true;
					
					GetComponent<BoxCollider2D>().enabled = true;
					
					// Landing spots are fixed world coordinates, and the bird's z is kept.
					transform.position = new Vector3(633.903f, -548.1552f, transform.position.z);
					
					// Runs after the bird is placed, so the button follows the new position.
					RealignInteractionButton();
					
					animator.Play("S5_BirdIdle");
					animator.AnimationCompleted = null;     
				};
			}
			break;
		case FENCE:
			_location = ROOF;
			
			AudioController.Play("S5_BluebirdFenceToRoof");
			
			animator.Play("S5_BirdFlyToRoof");                   
			animator.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				
				sprite.FlipX = false;
				
				GetComponent<BoxCollider2D>().enabled = true;
				
				transform.position = new Vector3(236.778f, -232.2659f, transform.position.z);
				
				RealignInteractionButton();
				
				InputBlocker blocker = new InputBlocker();
				blocker.Unblock();
				
				animator.Play("S5_BirdIdle");
				animator.AnimationCompleted = null;     
			};
			break;
		case FLOOR:
			// There is no further location change from the floor; the top button is deactivated
			// instead.
			animator.Play("S5_BirdFlyToDropBall");
			AudioController.Play("S5_BluebirdGrabsBall");
			_bluebirdButtonTop.SetActive(false);
			break;
		}
	}
	
	private void RealignInteractionButton()
	{
		// Places the button at the bird's x and y + 400 and keeps the button's own z. For example,
		// the fence spot's y of -548.1552 puts the button at -148.1552.
		_bluebirdButtonTop.transform.position = new Vector3(transform.position.x, transform.position.y + 400f, _bluebirdButtonTop.transform.position.z);
	}

	public bool FloorIsEnabled()
	{
		return _floor;
	}

	public int GetBluebirdLocation()
	{
		return _location;
	}
}
