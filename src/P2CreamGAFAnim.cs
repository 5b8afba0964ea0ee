using UnityEngine;

public class P2CreamGAFAnim : MonoBehaviour {
	private const int TRIGGER_1 = 29;
	private const int TRIGGER_2 = 38;
	private const int TRIGGER_3 = 47;
	private const int TRIGGER_4 = 76;
	public GameObject puzzleCamera;
	public GameObject fakeBackground;
	public float shakeDistance;
	public float shakeDuration;
	private GAFMovieClip anim;
	private PlayAnimationAtRandomGAFGeneric randomScript;
	private string _queuedClip;
	private Vector3 _camOriPos;
	private Vector3 _fakeBgOriPos;

	#region MonoBehaviour Methods
	private void Start () {
		anim = GetComponent<GAFMovieClip>();
		randomScript = GetComponent<PlayAnimationAtRandomGAFGeneric>();

		// Clears existing triggers first so re-running Start never registers ShakeCamera twice for
		// a frame.
		anim.removeAllTriggers ();
		anim.addTrigger(ShakeCamera, TRIGGER_1);
		anim.addTrigger(ShakeCamera, TRIGGER_2);
		anim.addTrigger(ShakeCamera, TRIGGER_3);
		anim.addTrigger(ShakeCamera, TRIGGER_4);
	}
	#endregion

	#region Public Methods
	/**
	Plays the Idle animation
	**/
	public void Idle(bool loop) {
		CheckBeforePlayingNextClip("Cream_Idle");
		if (loop) {
			randomScript.RestartRandomAnimations();
		}
	}

	/**
	Plays the Fail animation
	**/
	public void Fail() {
		randomScript.StopAllRandomAnimations(true);
		CheckBeforePlayingNextClip("Cream_Fail");
	}
	
	/**
	Plays the Reset animation
	and resumes idle animation subsequently
	**/
	public void Reset(bool playIdleAfterwards) {
		randomScript.StopAllRandomAnimations(true);
		CheckBeforePlayingNextClip("Cream_Reset");
		if (playIdleAfterwards) { //do not resume idle if player victorious
			anim.on_stop_play += ResumeIdleAnimation;
		}
	}
	
	/// <summary>
	/// Unsubscribes before playing so the handler fires only once per Reset, not on every later
	/// stop.
	/// </summary>
	private void ResumeIdleAnimation(GAFMovieClip _Clip) {
		anim.on_stop_play -= ResumeIdleAnimation;
		Idle (true);
	}
	
	/**
	Plays the Stamp animation
	and resumes idle animation subsequently
	**/
	public void Stomp () {
		CheckBeforePlayingNextClip("Cream_Stamp");
		// Records the rest positions that ShakeCamera returns to; shakes before the first Stomp
		// return to the zero vector.
		_camOriPos = puzzleCamera.transform.localPosition;
		_fakeBgOriPos = fakeBackground.transform.localPosition;
		LeanTween.delayedCall(2f, delegate() { //resume idle animation after n seconds
			randomScript.RestartRandomAnimations();
		});
	}
	
	/**
	Plays the Ready To Eat Ants animation
	**/
	public void GetReadyToEat() {
		CheckBeforePlayingNextClip("Cream_ReadyToEat");
	}
	
	/**
	Plays the Eat Ants animation
	**/
	public void EatAnts() {
		CheckBeforePlayingNextClip("Cream_EatLoop");
	}
	
	/**
	Plays the Not Enough Ants animation
	**/
	public void NotEnough() {
		randomScript.StopAllRandomAnimations(true);
		CheckBeforePlayingNextClip("Cream_NotEnough");
	}
	#endregion
	
	#region Private Methods
	/**
	Checks the status of GAF animation
	before playing new animation
	Depending on status, the inqueued animation
	is either played instantaneously, or waits
	until the currently playing animation finished
	**/
	private void CheckBeforePlayingNextClip(string nextClipName) {
		// Only the latest requested clip is kept; a second request while one is playing replaces
		// the queued name, and both subscriptions then play that same clip.
		_queuedClip = nextClipName;
		if (anim.isPlaying()){
			anim.on_stop_play += PlayThisClipOnStop;
		} else {
			PlayThisClipOnStop(anim);
		}
	}

	private void PlayThisClipOnStop(GAFMovieClip _Clip){
		// Unsubscribes first, so a clip queued while playing starts once, when the current clip
		// stops.
		anim.on_stop_play -= PlayThisClipOnStop;
		_Clip.setSequence(_queuedClip, false);
		_Clip.play();
	}
	
	private void ShakeCamera (GAFMovieClip _Clip) {
		AudioController.Play("P2_CreamStomp");
		// Cancelling an in-flight shake before starting a new one keeps overlapping triggers from
		// stacking tweens on the camera.
		if (LeanTween.isTweening(puzzleCamera)) {
			LeanTween.cancel(puzzleCamera);
		}
		// The frame number picks the shake size: the first three triggers lift by shakeDistance,
		// the last by 1.5 times that, for example 10 becomes 15. Each half of the shake takes
		// shakeDuration/2.
		switch (_Clip.getCurrentFrameNumber()) {
			case TRIGGER_1:
			case TRIGGER_2:
			case TRIGGER_3:
				// The background target is based on the camera's y, not its own, so both end at
				// the same height.
				LeanTween.moveLocalY(fakeBackground, puzzleCamera.transform.localPosition.y + shakeDistance, shakeDuration/2).setEase(LeanTweenType.easeOutQuad);
				LeanTween.moveLocalY(puzzleCamera, puzzleCamera.transform.localPosition.y + shakeDistance, shakeDuration/2).setEase(LeanTweenType.easeInQuad).onComplete = delegate () {
					LeanTween.moveLocalY(puzzleCamera, _camOriPos.y, shakeDuration/2).setEase(LeanTweenType.easeInOutQuad);
					LeanTween.moveLocalY(fakeBackground, _fakeBgOriPos.y, shakeDuration/2).setEase(LeanTweenType.easeOutQuad);
				};
				break;
			case TRIGGER_4:
				LeanTween.moveLocalY(fakeBackground, puzzleCamera.transform.localPosition.y + (shakeDistance * 1.5f), shakeDuration/2).setEase(LeanTweenType.easeOutQuad);
				LeanTween.moveLocalY(puzzleCamera, puzzleCamera.transform.localPosition.y + (shakeDistance * 1.5f), shakeDuration/2).setEase(LeanTweenType.easeInQuad).onComplete = delegate () {
					LeanTween.moveLocalY(puzzleCamera, _camOriPos.y, shakeDuration/2).setEase(LeanTweenType.easeInOutQuad);
					LeanTween.moveLocalY(fakeBackground, _fakeBgOriPos.y, shakeDuration/2).setEase(LeanTweenType.easeOutQuad);
				};
				break;
			default:
				break;
		}
	}
	#endregion
}
