/*
 * Runs a one-time scripted sequence when the target's x comes within _triggerRange of this object.
 * Input is blocked, SetVisibleCreamOnly(false) is called and the target walks to a fixed x. Update
 * then polls the target's Movement until it stops and starts a chain of animations on the target
 * and hangingChicky, each step started from an AnimationCompleted callback. The last callback
 * applies Scene7's prologue-end settings and starts ShowUIByTurn. ShowUIByTurn restores the UI and
 * input, destroys this object and sets the condition on the seven HitButtons.
 */
using UnityEngine;
using System.Collections;

public class EventWalkToChicky : CachedObject
{
	public Transform target;
	/// <summary>
	/// Half-width of the x window around this object. With the default 30 and this object at x 100,
	/// the event fires once the target's x is strictly between 70 and 130.
	/// </summary>
	public float _triggerRange =30f;
	public GameObject hangingChicky, enableThisWhenDone1, enableThisWhenDone2, enableThisWhenDone3, enableThisWhenDone4, enableThisWhenDone5, enableThisWhenDone6, enableThisWhenDone7;

	public float _tweenTime = 8f;

	/// <summary>
	/// Set on the first frame inside the window, so later frames inside it don't restart the walk.
	/// </summary>
	private bool _triggered = false;
	/// <summary>
	/// True only while the scripted walk is under way, so Update waits for the stop before
	/// animating.
	/// </summary>
	private bool _detectStop = false;
	private InputBlocker blocker;
	private UIHandler UI_Handler;
   
	private void Start()
	{
		// This one instance blocks input in DoEvent and unblocks it in ShowUIByTurn.
		blocker = new InputBlocker();
		UI_Handler = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<UIHandler>();
	}

	private void Update() 
	{
		// only once
		if (target.position.x >  (CachedTransform.position.x - _triggerRange) && target.position.x <  (CachedTransform.position.x + _triggerRange) && !_triggered)
		{
			_triggered = true;
			
			DoEvent();
		}
		
		if (_detectStop)
		{
			// Checked every frame; the animation chain starts only on the first frame the Movement
			// reports it is no longer walking.
			if (!target.GetComponent<Movement>().IsWalking())
			{
				_detectStop = false;
				
				PlayAnimation();
			}
		}
	}

	private void DoEvent()
	{
		UI_Handler.SetVisibleCreamOnly(false);
		blocker.BlockAllInput();
		// Only x changes, to 149.42; the target's y and z are kept.
		target.GetComponent<Movement>().WalkTo(new Vector3(149.42f, target.position.y, target.position.z));
		_detectStop = true;
	}
	
	private void PlayAnimation()
	{
		Scene7 scene = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<InteractionBase>() as Scene7;
		
		tk2dSpriteAnimator creamAnim = target.GetComponent<tk2dSpriteAnimator>();
		
		hangingChicky.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
		
		creamAnim.Play("SawChickyHanging");
		// The first animation event in this clip plays the gasp and then unhooks itself, so later
		// events in the clip stay silent.
		creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
			
			creamAnim.AnimationEventTriggered = null;
			AudioController.Play("S7_CreamGasp");
		};
		
		// After the first clip, the chicky animates, the target's Movement is turned off and the
		// target is snapped to x 261.4212. Movement stays off until ShowUIByTurn turns it back on.
		creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {

			hangingChicky.GetComponent<tk2dSpriteAnimator>().Play();
			hangingChicky.SendMessage("PlayWithSound");
			
			target.GetComponent<Movement>().enabled = false;
			
			target.transform.position = new Vector3(261.4212f, target.position.y, target.position.z);
			
			creamAnim.Play("TryToReachChickyLookUp");
			AudioController.Play("S7_CreamJumpCannotReach");
			
			// Assigning AnimationCompleted again replaces the outer handler, so this one runs
			// after the reach clip and then clears itself.
			creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator e, tk2dSpriteAnimationClip g) {
				
				hangingChicky.GetComponent<PlayAnimationAtRandom>().enabled = true;

				creamAnim.AnimationCompleted = null;
				
				scene.SetPrologueEndSettings();

				StartCoroutine(ShowUIByTurn());
			};  
		}; 
	}

	private IEnumerator ShowUIByTurn()
	{
		UI_Handler.SetVisibleCreamOnly(true);
		
		// The half-second gap brings the UI back in two steps.
		yield return new WaitForSeconds(0.5f);
		UI_Handler.SetVisibleShowOther();
		
		target.GetComponent<Movement>().enabled = true;
		target.GetComponent<Movement>().StopInPlace();
		blocker.Unblock();
		
		// Destroy takes effect at the end of the frame, so the SetCondition calls below still run
		// while these fields are set.
		Destroy(gameObject);
		
		enableThisWhenDone1.GetComponent<HitButton>().SetCondition(true);
		enableThisWhenDone2.GetComponent<HitButton>().SetCondition(true);
		enableThisWhenDone3.GetComponent<HitButton>().SetCondition(true);
		enableThisWhenDone4.GetComponent<HitButton>().SetCondition(true);
		enableThisWhenDone5.GetComponent<HitButton>().SetCondition(true);
		enableThisWhenDone6.GetComponent<HitButton>().SetCondition(true);
		enableThisWhenDone7.GetComponent<HitButton>().SetCondition(true);
	}

	private void OnDestroy()
	{
		hangingChicky = null;
		target = null;
		enableThisWhenDone1 = null;
		enableThisWhenDone2 = null; 
		enableThisWhenDone3 = null; 
		enableThisWhenDone4 = null;
		enableThisWhenDone5 = null;
		enableThisWhenDone6 = null;
		enableThisWhenDone7 = null;
	}
}
