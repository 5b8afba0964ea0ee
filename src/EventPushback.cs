/*
 * Stops the target player when they come within a horizontal range of this object, pushes them
 * back with a tween, and plays one or two story-bubble clips before handing control back. Update
 * detects entry into the zone. Pushback freezes input, camera and movement, then waits for the
 * player's backward animation event. The tween's completion leads through
 * PlayRespectiveStoryAnimation to PlayStoryBubble, and each clip's completion chains to
 * PlayNextClip or EndStoryBubble, which pans the camera back and restores everything. _triggered
 * keeps the sequence from restarting until EndStoryBubble or OnAnimationSkip clears it.
 */
using UnityEngine;
using System.Collections;

public class EventPushback : CachedObject 
{	
	public GameObject targetPlayer;
	public GameObject bluebird;
	public GameObject bluebirdButton;
	
	/// <summary>
	/// Half-width of the trigger zone: with this object at x = 100 and a range of 30, the zone is
	/// the open interval from 70 to 130.
	/// </summary>
	public float _triggerRange = 30.0f; // gameObject.x + range
	/// <summary>
	/// Added to the player's current x, so a negative value pushes the player to the left.
	/// </summary>
	public float _pushbackDistance; // for targetPlayer.CachedTransform.position.x pushback distance
	public float _tweenTime = 1.0f; // for player to move on the tween
	public string _firstAnimation = "SS5_DogBite";
	public string _secondAnimation = "SS5_PassMonster";
	public bool _playBoth = false;
	/// <summary>
	/// Cleared on the first Chicky pushback, so the scene's AttemptedToCross is reported once per
	/// lifetime of this component.
	/// </summary>
	private bool _firstAttempt = true;
	
	private bool _triggered = false;
	/// <summary>
	/// False until PlayNextClip first runs; from the second run on, PlayNextClip unblocks input
	/// before playing the second clip.
	/// </summary>
	private bool _canSkipStory = false;
	private GameObject storyBubble;
	private InteractionBase interaction;
	private tk2dSpriteAnimator storyAnimator;
	private Settings settings;
	
	// Use this for initialization
	void Start () 
	{
		interaction = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<InteractionBase>();
		settings = GameObject.FindGameObjectWithTag("Settings").GetComponent<Settings>();
		storyBubble = targetPlayer.transform.FindChild("StoryBubble").gameObject;
		storyAnimator = storyBubble.transform.FindChild("Story").GetComponent<tk2dSpriteAnimator>();
		
		if (SkipBubbleAnimation.Instance != null)
		{
			// Removing the handler before adding it means this component registers it at most
			// once.
			SkipBubbleAnimation.Instance.OnAnimationSkip -= OnAnimationSkip;
			SkipBubbleAnimation.Instance.OnAnimationSkip += OnAnimationSkip;
		}
	}
	
	void Update()
	{
		if (targetPlayer.transform.position.x > CachedTransform.position.x - _triggerRange)
		{
			// Both bounds are strict. The !_triggered check keeps Pushback from firing every frame
			// while the player stays inside the zone.
			if (targetPlayer.transform.position.x < CachedTransform.position.x + _triggerRange && !_triggered)
			{
				Pushback();
			}
		}
	}
	
	private void Pushback()
	{
		_triggered = true;
		InputBlocker blocker = new InputBlocker();
		
		tk2dSpriteAnimator anim = targetPlayer.GetComponent<tk2dSpriteAnimator>();
		blocker.BlockAllInput();
		interaction.HideHandler();
		interaction.DisableFloorButtonsOnLevel(1);
		
		Camera.main.GetComponent<CameraTracker>().enabled = false;
		targetPlayer.GetComponent<Movement>().StopInPlace();
		targetPlayer.GetComponent<Movement>().enabled = false;
		
		S5Bluebird bluebirdScript = bluebird.GetComponent<S5Bluebird>();
		
		if (bluebirdScript.GetBluebirdLocation() == 1) // then bring the bluebird down
		{
			bluebirdScript.TapBluebird();
		}
		
		// The bluebird button is armed only when its floor is enabled and the bluebird is not at
		// location 2.
		if (bluebirdScript.FloorIsEnabled() && bluebirdScript.GetBluebirdLocation() != 2)
		{
			bluebirdButton.GetComponent<HitButton>().SetCondition(true);
		}
		
		anim.Play("Static_Backward");
		// The pushback tween waits for the first animation event of Static_Backward. Clearing the
		// handler afterwards keeps later events from starting more tweens.
		anim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c){
			// The target x is read when the event fires, so the push is relative to where the
			// player stands at that moment.
			LeanTween.moveX(targetPlayer, targetPlayer.transform.position.x + _pushbackDistance, _tweenTime).onComplete = delegate(){
				PlayRespectiveStoryAnimation();
			};
			
			anim.AnimationEventTriggered = null;
		};
		
		if (targetPlayer.name.Equals("Chicky"))
		{
			AudioController.Play("S5_ChickyGasp");
		}
		else
		{
			AudioController.Play("S5_CreamGaspAtDogWithFootsteps", 1.0f, 0.3f);
		}
	}
	
	private void PlayRespectiveStoryAnimation()
	{
		// Only Chicky reports the crossing attempt and can play the second clip; any other player
		// gets the first clip alone.
		if (targetPlayer.name.Equals("Chicky"))
		{
			if (_firstAttempt)
			{
				_firstAttempt = false;
				// AttemptedToCross is a member of Scene5, so the stage master's InteractionBase is
				// cast to that type here.
				Scene5 interaction = this.interaction as Scene5;
				interaction.AttemptedToCross();
			}
			
			if (_playBoth)
			{
				PlayStoryBubble(_firstAnimation, _secondAnimation);
			}
			else
			{
				PlayStoryBubble(_firstAnimation, string.Empty);
			}
		}
		else
		{	
			PlayStoryBubble(_firstAnimation, string.Empty);
		}
	}
	
	private void PlayStoryBubble(string clip1, string clip2)
	{
		// The music drops first. The bubble then grows to full size over 0.2 s after a 1 s delay,
		// and clip1 starts only after that.
		settings.ReduceBGMVolume(50.0f);
		
		LeanTween.scale(storyBubble, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(1.0f).onComplete = delegate()
		{
			storyAnimator.Play(clip1);
			// The first animation event of clip1 plays the audio entry of the same name, then
			// unhooks itself so the sound plays once.
			storyAnimator.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
				AudioController.Play(clip1);
				storyAnimator.AnimationEventTriggered = null;
			};
			
			storyAnimator.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b){
				// An empty clip2 ends the bubble right away. Otherwise PlayNextClip waits one
				// second and plays clip2 before the bubble ends.
				if (!string.IsNullOrEmpty(clip2))
				{
					StartCoroutine(PlayNextClip(clip2));
				}
				else
				{
					storyAnimator.AnimationCompleted = null;
					EndStoryBubble (storyBubble);
				}
				storyAnimator.AnimationCompleted = null;
			};
		};
	}
	
	private void EndStoryBubble(GameObject storyBubble)
	{
		// Shrinks the bubble after a 1 s delay, then pans the camera to the player's x over 1 s.
		// Only after the pan does it restore movement, floor buttons, camera tracking and music;
		// the music target is GetBGMMaxVolume scaled by 100.
		LeanTween.scale(storyBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(1.0f).onComplete = delegate()
		{
			LeanTween.moveX(Camera.main.gameObject, targetPlayer.transform.position.x, 1.0f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate(){
				// Clearing _triggered here lets a later entry into the zone start the pushback
				// again.
				_triggered = false;
				targetPlayer.GetComponent<Movement>().StopInPlace();
				targetPlayer.GetComponent<Movement>().enabled = true;
				interaction.EnableFloorButtonsOnLevel(1);
				Camera.main.GetComponent<CameraTracker>().enabled = true;
				interaction.RequestReinstate(interaction.GetComponent<MasterScript>().GetSwitchWithPlayback());
				settings.IncreaseBGMVolume(settings.GetBGMMaxVolume()*100.0f);
			};
		};
	}
	
	public void PlayBothStory(bool flag)
	{
		_playBoth = flag;
	}
	
	private IEnumerator Hold(float seconds)
	{
		yield return new WaitForSeconds(seconds);
	}
	
	private IEnumerator PlayNextClip(string clip)
	{
		yield return StartCoroutine(Hold(1.0f));

		if (_canSkipStory)
		{
			InputBlocker blocker = new InputBlocker();
			blocker.Unblock();
		}
		else
		{
			_canSkipStory = true;
		}
		
		storyAnimator.Play(clip);
		
		// This handler replaces the one set in PlayStoryBubble, so the bubble ends when clip2
		// completes.
		storyAnimator.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b){
			EndStoryBubble(storyBubble);
		};
		
		AudioController.Play(clip);
	}
	
	void OnAnimationSkip()
	{
		// Restores movement, floor buttons, camera tracking and music, but skips the camera pan
		// and the RequestReinstate call that EndStoryBubble makes.
		_triggered = false;
		targetPlayer.GetComponent<Movement>().enabled = true;
		interaction.EnableFloorButtonsOnLevel(1);
		Camera.main.GetComponent<CameraTracker>().enabled = true;
		settings.IncreaseBGMVolume(settings.GetBGMMaxVolume()*100.0f);
	}
	
	void OnDestroy()
	{
		// Drops the skip subscription made in Start.
		SkipBubbleAnimation.Instance.OnAnimationSkip -= OnAnimationSkip;
		
		targetPlayer = null;
		interaction = null;
		storyBubble = null;
		storyAnimator = null;
	}
}
