/*
 * Runs scene two's scripted sequences. On start, after a one-second delay, the sub character rolls
 * out. An event in that clip starts a chain of emoticon and story bubble tweens, then the Angry
 * clip, then a hatch cutscene. At frame 315 of the cutscene the house cover is removed, the main
 * character is shown and its fall-down plays, after which input is unblocked. Taps either load
 * Scene3, or start a walk and set a flag; LateUpdate runs the fence or puddle sequence once the
 * walk ends. Each step hands off through AnimationCompleted, AnimationEventTriggered or onComplete
 * callbacks, and each handler is cleared or replaced so it does not fire on later clips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scene2 : InteractionBase {

	public GameObject chickySub;
	public GAFMovieClip chickyHatchCutscene;

	/// <summary>
	/// Objects tagged "ToBeChanged", gathered once in Start; Start and PlayFallDown pick entries
	/// out of it by name.
	/// </summary>
	private GameObject[] changeList;
	/// <summary>
	/// Set by Tap after the walk begins and read by LateUpdate; each handler clears its flag first,
	/// so a tap yields one sequence.
	/// </summary>
	public bool _fenceTrigger, _puddleTrigger;
	/// <summary>
	/// Stays false until the first ThinkOfSister event, so only later events unblock input there.
	/// </summary>
	private bool _canSkipThinkOfSister = false;

	// Use this for initialization
	void Start () {
		AudioController.PlayMusic ("SA_Background");
		AudioController.Play ("S2_Ambience");

		// Must be filled before the SHADER search below and before PlayFallDown can run.
		changeList = GameObject.FindGameObjectsWithTag ("ToBeChanged");
		UpdateSceneButtonsList ();
		HideFloorButtonsOnLevel (movement.GetFloorLevel ());
		
		// If several objects match SHADER, the last one found is kept.
		foreach (GameObject go in changeList) {
			if (go.name.Equals (SHADER)) {
				shader = go;
			}
		}

		_reinstateWithHandler = false;
		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
		StartCoroutine (Begin ());
	}

	IEnumerator Begin () {
		yield return new WaitForSeconds (1f);
		chickySub.GetComponent<tk2dSpriteAnimator> ().Play ("RollOutFromHouse");
		// EmoticonBubbleAppear clears this handler, so the bubble chain starts only once.
		chickySub.GetComponent<tk2dSpriteAnimator> ().AnimationEventTriggered = EmoticonBubbleAppear;
	}

	void LateUpdate () {
		// Both checks wait until the walk started in Tap has ended.
		if (_fenceTrigger && !movement.IsWalking ()) {
			PlayHitFenceChain ();
		}

		if (_puddleTrigger && !movement.IsWalking ()) {
			TestTheWater ();
		}
	}

    public override void Tap(GameObject source)
    {
		// Every branch leaves input blocked; the sequences that follow call Unblock or
		// ReinstateWithCheck at their ends.
		blocker.BlockAllInput ();
        HideFloorButtonsOnLevel(movement.GetFloorLevel());
        
		if (source.name == "1F_EM1") {
			LoadLevel ("Scene3");
		} else if (source.name == "1F_EM2") {
			MovePlayerTo(370f);
			_fenceTrigger = true;
		} else if (source.name == "Exit") {
			MovePlayerTo(399f);
			_puddleTrigger = true;
		}
    }

	void TestTheWater () {
		_puddleTrigger = false;

		// Turns the character to face right before TryWater plays.
		if (!player.GetComponent<Movement>().IsFacingRight()) {
			player.GetComponent<Movement>().FlipSprite(false);
		}

		AudioController.Play ("S1_ChickyIsAfraidOfWater", 1f, 0.75f, 0f);
		anim.Stop ();
		anim.Play ("TryWater");
		anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			ReinstateWithCheck();
		};

		// After the water test, 1F_EM1 gets its condition set; tapping that button loads Scene3.
		foreach (HitButton b in firstFloorButtons) {
			if (b.name == "1F_EM1") {
				b.SetCondition (true);
			}
		}
    }

	void PlayHitFenceChain () {
		_fenceTrigger = false;

		// When facing left, TurnLeft plays first and the flip and the chain wait for it to
		// complete; otherwise the chain starts at once.
		if (!player.GetComponent<Movement>().IsFacingRight()) {
			anim.Play ("TurnLeft");
			anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				player.GetComponent<Movement>().FlipSprite(false);
				ContinuePlayHitFenceChain ();
			};
		} else {
			ContinuePlayHitFenceChain ();
		}
	}

	void ContinuePlayHitFenceChain () {
		anim.Stop ();
		anim.Play ("HitFencePost");
		anim.AnimationEventTriggered = PlayFencePostShake;
		// HitFencePost leads to LookUpWithDelay, whose event calls ThinkOfSister. That leads to
		// LookUpBlink, after which both handlers are cleared so the blink clip has no callbacks.
		anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			anim.Play ("LookUpWithDelay");
			anim.AnimationEventTriggered = ThinkOfSister;
			anim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d) {
				anim.Play ("LookUpBlink");
				anim.AnimationCompleted = null;
				anim.AnimationEventTriggered = null;
			};
		};
	}

	void PlayFencePostShake (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {
		foreach (GameObject go in animations) {
			if (go.name == "FencePost") {
				go.GetComponent<tk2dSpriteAnimator> ().Play ("S2_FencePostShake");
			}
		}

		// Removing before adding keeps a single subscription even if this event fires more than
		// once.
		SkipBubbleAnimation.Instance.OnAnimationSkip -= SwitchOffThisSFXWhenSkip;
		SkipBubbleAnimation.Instance.OnAnimationSkip += SwitchOffThisSFXWhenSkip;
		AudioController.Play ("S2_ChickyBumpsFencePost");
	}

	void SwitchOffThisSFXWhenSkip () {
		AudioController.Stop ("S2_ChickyBumpsFencePost");
		// The handler unsubscribes itself, so one skip stops the sound once.
		SkipBubbleAnimation.Instance.OnAnimationSkip -= SwitchOffThisSFXWhenSkip;
	}

	void ThinkOfSister (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {
		// The first event only sets the flag and leaves input blocked; each later event unblocks
		// as the bubble appears.
		if (_canSkipThinkOfSister) {
			blocker.Unblock();
		} else {
			_canSkipThinkOfSister = true;
		}

		ShowStoryBubble (1f);
		tk2dSpriteAnimator storyAnimator = storyBubble.GetComponentInChildren<tk2dSpriteAnimator> ();
		AudioController.Play ("S2_ChickyThinksOfSister", 1f, 1f, 0f);
		storyAnimator.Play ("SS2_ThinkOfSister");
		storyAnimator.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			// Once the story clip ends, the bubble stays up for 2 s and then shrinks over 0.2 s.
			// Only after that does the character look down and the music tone up.
			LeanTween.scale (storyBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(2f).onComplete = delegate () {
				anim.Play ("LookDownWithDelay");
				anim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d) {
					ReinstateWithCheck();
				};
				ToneUpBGM();
			};
			// Cleared inside the handler so later plays on this animator don't restart the chain.
			storyAnimator.AnimationCompleted = null;
		};
	}

	void EmoticonBubbleAppear (tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2, int frameNo) {
		// Grows the bubble to full scale over 0.2 s after a 0.5 s delay, then shows the shock
		// emoticon.
		LeanTween.scale (chickySub.transform.FindChild ("EmoticonBubble").gameObject, Vector3.one, 0.2f).setEase (LeanTweenType.easeOutQuad).setDelay (0.5f).onComplete = PlayShockEmoticon;
		chickySub.GetComponent<tk2dSpriteAnimator> ().AnimationEventTriggered = null;
		chickySub.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted = null;
	}

	void PlayShockEmoticon () {
		tk2dSpriteAnimator anim = chickySub.transform.FindChild ("EmoticonBubble").GetComponentInChildren<tk2dSpriteAnimator> ();
		// Without an animator on the bubble, the chain stops here and the story never plays.
		if (anim != null) {
			AudioController.Play("E_Shock");
			anim.Play ("E_Shock");
			anim.AnimationCompleted = EmoticonBubbleDisappear;
		}
	}

	void EmoticonBubbleDisappear (tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
		LeanTween.scale (chickySub.transform.FindChild ("EmoticonBubble").gameObject, Vector3.zero, 0.2f).setEase (LeanTweenType.easeInQuad).setDelay (0.5f).onComplete = PlayStory;
		chickySub.transform.FindChild ("EmoticonBubble").GetComponentInChildren<tk2dSpriteAnimator> ().AnimationCompleted = null;
	}

	void PlayStory () {
		AudioController.Play ("S2_ChickyHatches");

		LeanTween.scale (chickySub.transform.FindChild ("StoryBubble").gameObject, Vector3.one, 0.2f).setEase (LeanTweenType.easeOutQuad).setDelay (0.5f);
		ToneDownBGM ();
		tk2dSpriteAnimator storyAnim = chickySub.transform.FindChild ("StoryBubble").GetComponentInChildren<tk2dSpriteAnimator> ();
		// If the story bubble has no animator, it grows but PlayAngryEgg is never reached.
		if (storyAnim != null) {
			storyAnim.Play ("SS2_MamaLockedUp");
			
			storyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				LeanTween.scale (chickySub.transform.FindChild ("StoryBubble").gameObject, Vector3.zero, 0.2f).setEase (LeanTweenType.easeInQuad).setDelay (0.5f).onComplete = PlayAngryEgg;
				storyAnim.AnimationCompleted = null;
			};
		}
	}

	void PlayAngryEgg () {
		chickySub.GetComponent<tk2dSpriteAnimator> ().Play ("Angry");
		chickySub.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted = ShadeAndPlayVideo;
	}

	void ShadeAndPlayVideo (tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
		// Registers the frame-315 trigger before play starts, so it is set before that frame is
		// reached.
		chickyHatchCutscene.addTrigger (PlayFallDown, 315);
		chickyHatchCutscene.play ();
		chickyHatchCutscene.on_stop_play += DeleteThisCutscene;
		chickySub.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted = null;
	}

	void DeleteThisCutscene (GAFMovieClip _Clip) {
		Destroy (_Clip);
	}

	/// <summary>
	/// Swaps the cutscene for the in-game scene: the cover is destroyed and the cracked shells are
	/// shown.
	/// </summary>
	void PlayFallDown (GAFMovieClip _Clip) {
		foreach (GameObject go in changeList) {
			if (go.name == "HouseWoodCover") {
				Destroy(go);
			} else if (go.name == "CrackedEggShells"){
				go.renderer.enabled = true;
			}
		}

		chickySub.SetActive (false);
		chicky.renderer.enabled = true;
		anim.Play ("FallDown");
		// Play followed by Pause holds FallDown on its first frame for the one-second delayedCall
		// below.
		anim.Pause ();
		// Moves only Y, to the height stageData gives for the current floor, and keeps X and Z.
		player.transform.position = new Vector3 (
			player.transform.position.x,
			stageData.GetYAxisForFloorLevel(player.name, stageMaster.GetCurrentScene(), movement.GetFloorLevel()),
			player.transform.position.z);

		LeanTween.delayedCall (1f, delegate {
			anim.Resume ();
			anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				// Input blocked since Tap or Start is released only once the fall-down clip
				// completes.
				blocker.Unblock();
				anim.AnimationCompleted = null;
				Destroy (chickyHatchCutscene);
				ToneUpBGM ();
			};
		});
	}

	/// <summary>
	/// Clears the inherited and scene references when this object is destroyed.
	/// </summary>
	void OnDestroy () {
		chickySub = null;
		changeList = null;
		stageData = null;
		stageMaster = null;
		UI_Handler = null;
		settings = null;
		firstFloorButtons = null;
		secondFloorButtons = null;
		thirdFloorButtons = null;
		player = null;
		storyBubble = null;
		emoticonBubble = null;
		shader = null;
		movement = null;
		blocker = null;
		anim = null;
		storyAnimator = null;
		sprite = null;
		animations = null;
		chicky = null;
		cream = null;
		chickyAnim = null;
		creamAnim = null;
		creamSub = null;
		houseCrack = null;
	}
}
