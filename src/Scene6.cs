/*
 * Runs an interactive scene in which the player wakes the character, pulls up to three feathers
 * from a flying eagle and tickles it with them. A tickle with all three feathers leads to a
 * cutscene and then to Scene7. Start launches the Begin coroutine, which animates the eagle and
 * clouds into place. Tap then handles three buttons: it blocks input first, and
 * animation-completion callbacks later hand control back through the base class's Reinstate
 * methods. The eagle's bobbing is driven by left-wing animation events, and the cloud layers are
 * tweened against it. _feathersCollected links pulling and tickling, and many animator handlers
 * clear themselves after firing once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scene6:InteractionBase {
	/// <summary>
	/// ReinstateAfter compares _feathersCollected with this value. PullEagleFeather disables its
	/// button once the count passes 2, so three pulls is the most that can be reached.
	/// </summary>
	private const int MAX_FEATHERS = 3;
	
	public float curveX; //substitute feather spline control point X
	public float curveY; //substitute feather spline control point Y
	public float curveX2; //substitute feather spline end point X
	public float curveY2; //substitute feather spline end point Y
	public float curveDuration; //duration of spline movement
	public float rotationDuration; //duration of rotation
	public float minRotate; //lower bound of random z-axis rotation
	public float maxRotate; //upper bound of random z-axis rotation
	
	public GameObject creamSubA;
	
	public GameObject eagle; //parent object of all eagle
	public GameObject eagleHead; //child object of eagle
	public GameObject eagleLeftWing; //another child object of eagle
	public GameObject eagleRightWing; //another child object of eagle
	public GameObject eagleLeftClaw; //another child object of eagle
	public GameObject eagleRightClaw; //another child object of eagle
	public GameObject pichin; //reference to Pichin object
	public GAFMovieClip fallCutscene;
	public GameObject feather1; //reference to feather 1
	public GameObject feather2; //reference to feather 2
	public GameObject feather3; //reference to feather 3
	public GameObject featherSub1; //reference to substitute feather 1
	public GameObject featherSub2; //reference to substitute feather 2
	public GameObject featherSub3; //reference to substitute feather 3
	public GameObject butterFeather1; //reference to butter feather 1
	public GameObject butterFeather2; //reference to butter feather 2
	public GameObject butterFeather3; //reference to butter feather 3
	public GameObject cloudLayer1; //reference to layer 1
	public GameObject cloudLayer2; //reference to layer 2
	public GameObject cloudLayer3; //reference to layer 3
	public GameObject wakeUpButton; //wake up button
	public GameObject pullFeatherButton; //pull feather button
	public GameObject tickleButton; //tickle button
	
	/// <summary>
	/// Volume passed to PlayMusic when Begin starts the background track.
	/// </summary>
	public float _BGMVOLUME = 0.6f;
	
	/// <summary>
	/// Seconds Pichin's move tween takes before the object is destroyed.
	/// </summary>
	public float PICHIN_FLYTIME = 8f;
	
	/// <summary>
	/// Eagle world Y that wing event 1 lifts it to.
	/// </summary>
	private float firstYPoint = 10f;
	/// <summary>
	/// Eagle world Y for the entrance climb and for wing event 2. It is also where
	/// MoveCloudGroupUpwards sends every cloud layer.
	/// </summary>
	private float secondYPoint = 25f;
	/// <summary>
	/// Eagle world Y that the feather-pull jolt drops it to before it bounces back.
	/// </summary>
	private float thirdYPoint = -30f;
	/// <summary>
	/// Nothing in this class assigns it, so it holds the float default of 0. The eagle falls to it,
	/// and the cloud starting points are offsets from it.
	/// </summary>
	private float originPoint;
	private bool _eagleBeingTickled = false;
	private bool _eagleFlyingNormally = true;
	/// <summary>
	/// Incremented by each pull and read by tickling to decide how many feathers fly. It is reset
	/// to 0 only after a failed tickle.
	/// </summary>
	private int _feathersCollected = 0;
	/// <summary>
	/// Shared by the eagle's entrance climb and the clouds' starting tween, so both finish
	/// together.
	/// </summary>
	private float cloudStartingTweenTime = 6.5f;
	
	/// <summary>
	/// Captured in Start so RestoreSubstitutePosition can put each substitute back after its
	/// fly-away tween.
	/// </summary>
	private Vector3 featherSub1LocalPos;
	private Vector3 featherSub2LocalPos;
	private Vector3 featherSub3LocalPos;
	
	/// <summary>
	/// Sets up audio, caches positions, locates the shader fade object and launches the entrance
	/// coroutine.
	/// </summary>
	void Start() {		
		//play starting sound
		AudioController.Play("S6_Ambience");
		
		// Read here before any tween touches the substitutes, so the cached values are their
		// scene-authored positions.
		featherSub1LocalPos = featherSub1.transform.localPosition;
		featherSub2LocalPos = featherSub2.transform.localPosition;
		featherSub3LocalPos = featherSub3.transform.localPosition;
		
		//shader
		GameObject[] toBeChanged = GameObject.FindGameObjectsWithTag("ToBeChanged");
		// Takes the first tagged object whose name matches SHADER. PlayCutscene later fades that
		// object in and out.
		foreach (GameObject tbc in toBeChanged) {
			if (tbc.name.Equals(SHADER)) {
				shader = tbc;
				break;
			}
		}
		
		_reinstateWithHandler = false;
		
		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
		
		StartCoroutine(Begin());
	}
	
	/// <summary>
	/// Starts the flight loops, then after one second starts the music and the entrance. This is
	/// the only caller of FlyToStartPosition.
	/// </summary>
	IEnumerator Begin() {
		//default animation
		eagleHead.GetComponent<tk2dSpriteAnimator>().Play("S6_EagleHeadFly");
		eagleRightWing.GetComponent<tk2dSpriteAnimator>().Play("S6_EagleRightWingFly");
		eagleLeftWing.GetComponent<tk2dSpriteAnimator>().Play("S6_EagleLeftWingFly");
		
		yield return new WaitForSeconds(1f);
		
		AudioController.PlayMusic("S6_BGM", _BGMVOLUME, 3.5f);
		//entrance SFX
		AudioController.Play("S6_Entrance");
		
		//add wing flap SFX trigger
		eagleRightWing.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNo) {
			AudioController.Play("S6_EagleWingFlap");
		};
		
		// The eagle climb and the cloud tweens both use cloudStartingTweenTime, so they run in
		// parallel.
		FlyToStartPosition();
		
		MoveCloudGroupToStartingPoint();
	}
	
	/// <summary>
	/// Every tap blocks all input before dispatching. Each branch below ends, through callbacks, in
	/// a Reinstate call or, after the third feather, the cutscene.
	/// </summary>
	public override void Tap(GameObject source) {
        // block input first
        blocker.BlockAllInput();
		
		HideFloorButtonsOnLevel(movement.GetFloorLevel());
		
		if(source == wakeUpButton) {
			//make Pichin visible
			pichin.renderer.enabled = true;
			pichin.GetComponent<BoxCollider2D>().enabled = true;
			
			// The X and Y are local targets, but Z is copied from the world position.
			LeanTween.moveLocal(pichin, new Vector3(-418.00f, 542.00f, pichin.transform.position.z), PICHIN_FLYTIME).setOnComplete(delegate(){
				Destroy(pichin);
			});
			
			chickyAnim.Play("OnEagleWakeUp");
			
			//play wake up SFX
			chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNo) {
				chickyAnim.AnimationEventTriggered = null;
				//play SFX
				AudioController.Play("S6_ChickyWakesUp");
			};
			
			// When the wake-up clip ends, the wake button is retired and the feather and tickle
			// buttons are enabled. The handler detaches before input is restored.
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip){
				
				wakeUpButton.GetComponent<HitButton>().SetCondition(false);
				
				tickleButton.GetComponent<HitButton>().SetCondition(true);
				pullFeatherButton.GetComponent<HitButton>().SetCondition(true);
				
				chickyAnim.Play("OnEagleIdle");
				
				chickyAnim.AnimationCompleted = null;
				
				ReinstateWithCheck();
			};
		}
		else if(source == pullFeatherButton) {
			PullEagleFeather();
		}
		else if(source == tickleButton) {
			TickleEagle();
		}
	}
	
	
	//=============================SCRIPTS=============================
	void FlyToStartPosition() {
		// Lifts the eagle to secondYPoint over 6.5 s. Only then do the bobbing trigger, the
		// delayed wake button and unblocked input start, so nothing is clickable during the
		// entrance.
		LeanTween.moveY(eagle, secondYPoint, cloudStartingTweenTime).setEase(LeanTweenType.easeOutQuad).setOnComplete(delegate(){
			//make eagle fall to origin point
			EagleFallToOriginPoint();
			
			//activate eagle trigger
			SetEagleTrigger(true);
			
			//activate wake up button
			StartCoroutine(ActivateWakeUpButton());
			
			//unblock interaction
            blocker.Unblock();
		});
	}
	
	/// <summary>
	/// The one-second delay keeps the wake button inactive while the eagle is still falling back to
	/// originPoint.
	/// </summary>
	IEnumerator ActivateWakeUpButton() {
		
		yield return new WaitForSeconds(1f);
		
		wakeUpButton.GetComponent<HitButton>().SetCondition(true);
	}
	
	
	/// <summary>
	/// Installs or removes the left-wing event handler that turns wing frames into eagle bobbing.
	/// Passing false detaches it so scripted tweens are not overridden.
	/// </summary>
	void SetEagleTrigger(bool status) {
		tk2dSpriteAnimator controller = eagleLeftWing.GetComponent<tk2dSpriteAnimator>();
		if(!status) {
			controller.AnimationEventTriggered = null;
			return;
		}
		// The frame is looked up from the animator itself, and its eventInt picks the action. Any
		// value other than 1 or 2 only moves the clouds.
		controller.AnimationEventTriggered = delegate (tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNo) {
			tk2dSpriteAnimationFrame frame = controller.CurrentClip.GetFrame(controller.CurrentFrame);
			
			// Runs on every wing event before the switch, so each flap shifts the clouds down
			// regardless of eventInt.
			MoveCloudGroupDownwards();
			
			switch(frame.eventInt) {
			case 1:
				//cancel all eagle fall tween
				CancelEagleTween();
				//move eagle to first point
				LeanTween.moveY(eagle, firstYPoint, 0.55f);
				
				break;
			case 2:
				//cancel all eagle fall tween
				CancelEagleTween();
				//move eagle to second point
				LeanTween.moveY(eagle, secondYPoint, 0.55f).setOnComplete(delegate(){
					//make eagle fall down
					EagleFallToOriginPoint();
				});
				
				break;
			default:
				break;
			}
		};
	}
	
	/// <summary>
	/// Falls over 1 s with ease-in, while the clouds rise over 2 s. Cloud targets are world Y 25
	/// for all three layers.
	/// </summary>
	void EagleFallToOriginPoint() {
		//make eagle fall down
		LeanTween.moveY(eagle, originPoint, 1f).setEase(LeanTweenType.easeInQuad);
		
		MoveCloudGroupUpwards();
	}
	/// <summary>
	/// Plays the pull animation and at once shows the next feather. The eagle's jolt waits for the
	/// first event of the pull clip.
	/// </summary>
	void PullEagleFeather() {
		//play eagle pull feather animation
		chickyAnim.Play("OnEaglePullTail");
		//add sound effect triggers
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNo) {
			//immediately interrupts eagle movements
			CancelEagleTween();
			//cancel cloud movements
			CancelCloudTweens();
			//temporarily disable eagle flying cycle
			SetEagleTrigger(false);
			
			//temporarily moves clouds up
			MoveCloudGroupUpwardsWhenEagleFall(1.4f);
			// Example: the eagle drops to -30 over 1.4 s while the clouds rise 400/200/80. The
			// eagle then climbs back to 25 over 1 s as the clouds start their staged descent.
			LeanTween.moveY(eagle, thirdYPoint, 1.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(delegate() {
				//bounce back second btime
				LeanTween.moveY(eagle, secondYPoint, 1f).setEase(LeanTweenType.easeInQuad);
				//cancel cloud movements
				CancelCloudTweens();
				// The descent chain ends by re-enabling bobbing and input, so the player stays
				// blocked for its full 2.2 s.
				MoveCloudGroupDownwardsWhenEagleFall(1.5f);
			});
			
			//play animations
			eagleHead.GetComponent<tk2dSpriteAnimator>().Play("S6_EagleHeadPain");
			eagleLeftWing.GetComponent<tk2dSpriteAnimator>().Play("S6_EagleLeftWingTickle");
			eagleRightWing.GetComponent<tk2dSpriteAnimator>().Play("S6_EagleRightWingTickle");
			
			//play sound effect
			AudioObject src = AudioController.Play("S6_EaglePain");
			// PlayAfter queues the second sound to start when the pain sound ends.
			AudioController.PlayAfter("S6_TickleP3", src);
			
			//resume original animation
			eagleHead.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip){
				//play wing flap
				AudioController.Play("S6_EagleStruggleUpwards");
				
				// Resuming from frame 4 rather than 0 keeps the wing and head loops in step after
				// the pain clips. Each completion handler removes itself after one use.
				eagleHead.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("S6_EagleHeadFly", 4);
				eagleHead.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
			};
			
			eagleLeftWing.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip){
				eagleLeftWing.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("S6_EagleLeftWingFly", 4);
				eagleLeftWing.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
			};
			eagleRightWing.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip){
				eagleRightWing.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("S6_EagleRightWingFly", 4);
				eagleRightWing.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
			};
			
			// Cleared at the end of the handler, so later event frames in the same pull clip do
			// nothing.
			chickyAnim.AnimationEventTriggered = null;
		};
		//flying feather
		switch(_feathersCollected){
		// The count before incrementing picks the display. Count 0 shows one feather in its pull
		// clip, count 1 shows two with the second pulled, and count 2 shows all three with the
		// third pulled.
		case 0:
			SetFeathers(true, false, false);
			//animate feathers
			feather1.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather01Pull");
			
			break;
		case 1:
			SetFeathers(true, true, false);
			//animate feathers
			feather1.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather01Default");
			feather2.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather02Pull");
				
			break;
		case 2:
			SetFeathers(true, true, true);
			//animate feathers
			feather1.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather01Default");
			feather2.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather02Default");
			feather3.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather03Pull");
			
			break;
			
		default:
			//hide feathers
			feather1.renderer.enabled = false;
			feather2.renderer.enabled = false;
			feather3.renderer.enabled = false;
			
			break;
		}
		
		// After the third pull the count is 3, which trips the check below and retires the pull
		// button.
		_feathersCollected ++;
		
		if(_feathersCollected > 2) {
			pullFeatherButton.GetComponent<HitButton>().SetCondition(false);
		}
	}
	
	/// <summary>
	/// With no feathers, this plays a plain tickle and restores input when the clip ends. Otherwise
	/// each collected feather flies off after a staggered delay, and ReinstateAfter judges success
	/// once the last one has gone.
	/// </summary>
	void TickleEagle() {
		_eagleBeingTickled = true;
		if(_feathersCollected == 0) {
			
			//play SFX
			AudioController.Play("S6_TickleP1");
			
			chickyAnim.Play("OnEagleTickleNoFeather");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip){
			    ReinstateWithCheck();
				chickyAnim.AnimationCompleted = null;
			};
		}
		else{
			chickyAnim.Play("OnEagleTickleWithFeather");

			switch(_feathersCollected) {
			case 1:
				feather1.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather01Tickle");
				
				// Example: with one feather it switches at 0.6 s, and ReinstateAfter waits the
				// same 0.6 s.
				FeatherFlyAway(feather1, 0.6f);
				StartCoroutine(ReinstateAfter(0.6f));
				
				break;
			case 2:
				feather1.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather01Tickle");
				feather2.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather02Tickle");
				
				// Each additional feather leaves one second after the previous one: 1.63 s, 2.63 s
				// and 3.63 s.
				FeatherFlyAway(feather1, 1.63f);
				FeatherFlyAway(feather2, 2.63f);
				StartCoroutine(ReinstateAfter(2.63f));
				
				break;
			case 3:
				feather1.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather01Tickle");
				feather2.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather02Tickle");
				feather3.GetComponent<tk2dSpriteAnimator>().Play("S6_Feather03Tickle");

				FeatherFlyAway(feather1, 1.63f);
				FeatherFlyAway(feather2, 2.63f);
				FeatherFlyAway(feather3, 3.63f);
				// Waiting for the last feather's delay means the outcome plays only after every
				// feather has switched to its substitute.
				StartCoroutine(ReinstateAfter(3.63f));
				
				break;
			default:
		
				break;
			    }	
			
			// Only feather1 carries this hook, so the eagle's tickle reaction and sounds fire once
			// per tickle whatever the count.
			feather1.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNo) {
				//play eagle animation
				eagleHead.GetComponent<tk2dSpriteAnimator>().Play("S6_EagleHeadTickle");
				eagleHead.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
			
				//play tickle SFX
				AudioObject src = AudioController.Play("S6_TickleP1");
				AudioController.PlayAfter("S6_TickleP2", src);
				feather1.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
			};
		}
	}
	
	/// <summary>
	/// Cancels any running tween on the layer first, so a new target replaces the old one instead
	/// of both driving Y at once.
	/// </summary>
	void MoveCloud(GameObject layer, float yPos, float tweenDuration, LeanTweenType tweenType) {
		if(LeanTween.isTweening(layer)) {
			LeanTween.cancel(layer);
		}
		LeanTween.moveY(layer, yPos, tweenDuration).setEase(tweenType);
	}
	
	/// <summary>
	/// Starting heights are 30, 20 and 5 below originPoint, which with originPoint at 0 gives -30,
	/// -20 and -5.
	/// </summary>
	void MoveCloudGroupToStartingPoint() {
		MoveCloud(cloudLayer1, originPoint - 30f, cloudStartingTweenTime, LeanTweenType.easeOutQuad);
		MoveCloud(cloudLayer2, originPoint - 20f, cloudStartingTweenTime, LeanTweenType.easeOutQuad);
		MoveCloud(cloudLayer3, originPoint - 5f, cloudStartingTweenTime, LeanTweenType.easeOutQuad);
	}
	
	/// <summary>
	/// Targets are relative to the current Y. A wing event that arrives mid-tween restarts from
	/// wherever the layer is, so repeated flaps keep pushing the clouds lower until a fall resets
	/// them.
	/// </summary>
	void MoveCloudGroupDownwards() {
		float tweenDuration = 0.55f;
		float cloud1YPos = cloudLayer1.transform.position.y - 50f;
		float cloud2YPos = cloudLayer2.transform.position.y - 20f;
		float cloud3YPos = cloudLayer3.transform.position.y - 10f;
		
		MoveCloud(cloudLayer1, cloud1YPos, tweenDuration, LeanTweenType.easeOutSine);
		MoveCloud(cloudLayer2, cloud2YPos, tweenDuration, LeanTweenType.easeOutSine);
		MoveCloud(cloudLayer3, cloud3YPos, tweenDuration, LeanTweenType.easeOutSine);
	}
	
	void MoveCloudGroupUpwards() {
		MoveCloud(cloudLayer1, secondYPoint, 2f, LeanTweenType.easeInQuad);
		MoveCloud(cloudLayer2, secondYPoint, 2f, LeanTweenType.easeInQuad);
		MoveCloud(cloudLayer3, secondYPoint, 2f, LeanTweenType.easeInQuad);
	}
	
	/// <summary>
	/// Offsets shrink from the nearest layer to the farthest (400, 200, 80), giving a parallax
	/// lift.
	/// </summary>
	void MoveCloudGroupUpwardsWhenEagleFall(float time) {
		MoveCloud(cloudLayer1, cloudLayer1.transform.position.y + 400f, time, LeanTweenType.easeOutQuad);
		MoveCloud(cloudLayer2, cloudLayer2.transform.position.y + 200f, time, LeanTweenType.easeOutQuad);
		MoveCloud(cloudLayer3, cloudLayer3.transform.position.y + 80f, time, LeanTweenType.easeOutQuad);
	}
	
	/// <summary>
	/// Each layer steps down three times from its position at the start of each step. Layer 1 drops
	/// 100+120+180=400, layer 2 drops 50+50+100=200 and layer 3 drops 20+20+40=80, undoing the
	/// earlier lift over 0.5+0.7+1.0=2.2 s.
	/// </summary>
	void MoveCloudGroupDownwardsWhenEagleFall(float time) {
		LeanTween.moveY(cloudLayer1, cloudLayer1.transform.position.y - 100f, 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate(){
			LeanTween.moveY(cloudLayer1, cloudLayer1.transform.position.y - 120f, 0.7f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate(){
				LeanTween.moveY(cloudLayer1, cloudLayer1.transform.position.y - 180f, 1.0f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate(){
					// Only the layer 1 chain carries the hand-back, so the eagle's fall and input
					// restore follow its final step.
					EagleFallToOriginPoint();
					
					//move eagle back to position
					EagleBackToPosition();
				});
			});
		});
		LeanTween.moveY(cloudLayer2, cloudLayer2.transform.position.y - 50f, 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate(){
			LeanTween.moveY(cloudLayer2, cloudLayer2.transform.position.y - 50f, 0.7f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate(){
				LeanTween.moveY(cloudLayer2, cloudLayer2.transform.position.y - 100f, 1.0f).setEase(LeanTweenType.easeOutSine);
			});
		});
		LeanTween.moveY(cloudLayer3, cloudLayer3.transform.position.y - 20f, 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate(){
			LeanTween.moveY(cloudLayer3, cloudLayer3.transform.position.y - 20f, 0.7f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate(){
				LeanTween.moveY(cloudLayer3, cloudLayer3.transform.position.y - 40f, 1.0f).setEase(LeanTweenType.easeOutSine);
			});
		});
	}
	
	/// <summary>
	/// Each cancel is guarded by isTweening, so calling this with idle layers is harmless.
	/// </summary>
	void CancelCloudTweens() {
		if(LeanTween.isTweening(cloudLayer1)){
			LeanTween.cancel(cloudLayer1);
		}
		if(LeanTween.isTweening(cloudLayer2)){
			LeanTween.cancel(cloudLayer2);
		}
		if(LeanTween.isTweening(cloudLayer3)){
			LeanTween.cancel(cloudLayer3);
		}
	}
	
	void CancelEagleTween() {
		if(LeanTween.isTweening(eagle)) {
			LeanTween.cancel(eagle);
		}
	}
	
	/// <summary>
	/// Undoes what the pull disabled: bobbing resumes, the tickle flag clears and input returns.
	/// </summary>
	void EagleBackToPosition() {
		SetEagleTrigger(true);
		_eagleBeingTickled = false;
		//reinstate player
		ReinstateNoHandler();
	}
	
	/// <summary>
	/// Each feather is either activated with its renderer on or deactivated. A renderer hidden
	/// earlier is re-enabled whenever its feather is shown.
	/// </summary>
	void SetFeathers(bool firstFeather, bool secondFeather, bool thirdFeather) {
		if(firstFeather) {
			feather1.SetActive(true);
			feather1.renderer.enabled = true;
		}
		else{
			feather1.SetActive(false);
		}
		
		if(secondFeather) {
			feather2.SetActive(true);
			feather2.renderer.enabled = true;
		}
		else{
			feather2.SetActive(false);
		}
		
		if(thirdFeather) {
			feather3.SetActive(true);
			feather3.renderer.enabled = true;
		}
		else{
			feather3.SetActive(false);
		}
	}
		
	/// <summary>
	/// Hands a feather's motion to its substitute. After the delay the real feather is hidden, and
	/// the substitute curves down and out by rotating and moving along a spline.
	/// </summary>
	void FeatherFlyAway(GameObject feather, float delay) {
		GameObject featherSub = null;
		Vector3 fPos = feather.transform.position;
		
		// Product of the aspect ratio and the camera orthographic size. The distances below scale
		// it and the orthographic size by 100 before taking absolute values.
		float x = Camera.main.aspect * MasterScript.CAMERA_ORTHOSIZE;
		float cx = fPos.x - (x * 100);
		float cy = fPos.y - (MasterScript.CAMERA_ORTHOSIZE * 100);
		// Example: if x*100 is 500 and the feather is at X 200, cx is |200-500| = 300, so the
		// substitute travels 300 units left.
		if(cx < 0) cx *= -1;
		if(cy < 0) cy *= -1;
		
		// A feather that is none of the three returns here, before any coroutine or tween starts.
		if(feather == feather1)  featherSub = featherSub1;
		else if(feather == feather2) featherSub = featherSub2;
		else if(feather == feather3) featherSub = featherSub3;
		else return;
		
		Vector3 fSubPos = featherSub.transform.position;
		Quaternion featherSubOriginalRot = featherSub.transform.rotation;
		
		// The spline and rotation use the same delay, so the substitute starts moving the moment
		// SwitchFeather makes it visible.
		StartCoroutine(SwitchFeather(feather, featherSub, delay));
		
		// First and last points are repeated as spline end controls. The middle point is
		// randomised to 50–80 % of cx and 10–40 % of cy, varying the arc each time.
		LeanTween.moveSpline(featherSub, new Vector3[]{
			new Vector3(fSubPos.x, fSubPos.y),
			new Vector3(fSubPos.x, fSubPos.y),
			new Vector3(fSubPos.x - (UnityEngine.Random.Range(0.5f, 0.8f) * cx), fSubPos.y - (UnityEngine.Random.Range(0.1f, 0.4f) * cy)),
			new Vector3(fSubPos.x - (cx), fSubPos.y - (cy)),
			new Vector3(fSubPos.x - (cx), fSubPos.y - (cy))}, curveDuration).setEase(LeanTweenType.easeOutQuart).setDelay(delay).setOnComplete(delegate() {
				//restore feather sub original position
				RestoreSubstitutePosition(featherSub);	
				//hide feather sub
				featherSub.renderer.enabled = false;
				featherSub.SetActive(false);
		});
		
		//rotation-Z tween
		LeanTween.rotateZ(featherSub, UnityEngine.Random.Range(minRotate, maxRotate), rotationDuration).setDelay(delay).setOnComplete(delegate(){
			// Rotation has its own duration and restores the captured rotation when it ends,
			// independently of the spline.
			featherSub.transform.rotation = featherSubOriginalRot;
		});
	}
	
	/// <summary>
	/// The real feather's animator is stopped before the object is deactivated, and the substitute
	/// is then shown in its place.
	/// </summary>
	IEnumerator SwitchFeather(GameObject feather, GameObject featherSub, float delay) {
		yield return new WaitForSeconds(delay);
		feather.GetComponent<tk2dSpriteAnimator>().Stop();
		feather.SetActive(false);
		featherSub.SetActive(true);
		featherSub.renderer.enabled = true;
	}
	
	/// <summary>
	/// Matches by reference against the three substitutes. Any other object is left untouched.
	/// </summary>
	void RestoreSubstitutePosition(GameObject source) {
		if(source == featherSub1) {
			source.transform.localPosition = featherSub1LocalPos;
		}
		else if(source == featherSub2) {
			source.transform.localPosition = featherSub2LocalPos;
		}
		else if(source == featherSub3) {
			source.transform.localPosition = featherSub3LocalPos;
		}
	}
	
	/// <summary>
	/// Decides the tickle outcome after the feathers have left. Three feathers triggers the success
	/// sequence and the cutscene; fewer plays a failure and resets the count.
	/// </summary>
	IEnumerator ReinstateAfter(float seconds) {
		yield return new WaitForSeconds(seconds);
		// Only three pulls reach MAX_FEATHERS, so a tickle with one or two feathers always fails
		// and sets the count back to 0.
		if(_feathersCollected == MAX_FEATHERS) {
			AudioController.Play("S6_EagleDropsDuo");
			
			AudioController.Stop("S6_TickleP2", 0.5f);
			
			//play eagle's left tickle animation
			eagleLeftClaw.GetComponent<tk2dSpriteAnimator>().Play("S6_EagleLeftClawTickle");
			// The claw's first event makes creamSubA visible and drops it 500 units in 0.7 s. The
			// handler then removes itself.
			eagleLeftClaw.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNo) {
				//fly cream sub
				creamSubA.renderer.enabled = true;
				LeanTween.moveY(creamSubA, creamSubA.transform.position.y - 500f, 0.7f).setEase(LeanTweenType.easeInQuad);
				eagleLeftClaw.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
			};
			
			chickyAnim.Play("OnEagleTickleSuccess");
			//eagle right claw trigger
			chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNo) {
				// This first chicky event shows the right claw and then swaps in a new handler, so
				// later event frames drive the butter feathers instead.
				eagleRightClaw.renderer.enabled = true;
				eagleRightClaw.GetComponent<tk2dSpriteAnimator>().Play("S6_EagleRightClawTickle");
				//eagle butter
				chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator butterSprite, tk2dSpriteAnimationClip butterClip, int butterFrameNo) {
					// eventInt values 1–3 each reveal one butter feather. Other values do nothing.
					tk2dSpriteAnimationFrame frame = chickyAnim.CurrentClip.GetFrame(chickyAnim.CurrentFrame);
					switch(frame.eventInt){
					case 1:
						butterFeather1.renderer.enabled = true;
						butterFeather1.GetComponent<tk2dSpriteAnimator>().Play("S6_ButterFeatherDrop");
						break;
					case 2:
						butterFeather2.renderer.enabled = true;
						butterFeather2.GetComponent<tk2dSpriteAnimator>().Play("S6_ButterFeatherDrop");
						break;
					case 3:
						butterFeather3.renderer.enabled = true;
						butterFeather3.GetComponent<tk2dSpriteAnimator>().Play("S6_ButterFeatherDrop");
						break;
					default:
						break;
					}
				};
				
			};
			//stop BGM
			AudioController.StopMusic(3f);
			// Silences the wing-flap SFX installed in Begin before the scene winds down.
			eagleRightWing.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
			
			// Input stays blocked, and after three seconds the cutscene takes over.
			yield return new WaitForSeconds(3);
			
			PlayCutscene();
		}
		else {
			// The count resets and input returns only when the failure clip ends, so the player
			// must pull feathers again.
			chickyAnim.Play("OnEagleFailToTickle");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip){
				_feathersCollected = 0;
				ReinstateWithCheck();
				chickyAnim.AnimationCompleted = null;
			};
			
			// The head's next event swaps the tickle loop sound for the closing sound and returns
			// the head to its flight clip.
			eagleHead.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNo) {
				AudioController.Stop("S6_TickleP2");
				AudioController.Play("S6_TickleP3");
				
				//resume eagle animation
				eagleHead.GetComponent<tk2dSpriteAnimator>().Play("S6_EagleHeadFly");
				eagleHead.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
			};
		}
	}
	
	/// <summary>
	/// Fades the shader object in over 0.5 s. While it is opaque the camera jumps to the cutscene
	/// and the eagle animators stop, and after 0.3 s it fades back out over the playing cutscene.
	/// </summary>
	void PlayCutscene() {
		ToneDownBGM();
		
		LeanTween.value(shader, ShadeFader, 0f, 1.0f, 0.5f).setOnComplete(delegate(){
			
			// Only X changes, to 50 right of the cutscene object. Y and Z keep the current camera
			// values.
			Camera.main.transform.position = new Vector3(fallCutscene.transform.position.x + 50f, Camera.main.transform.position.y, Camera.main.transform.position.z);
			
			eagleHead.GetComponent<tk2dSpriteAnimator>().Stop();
			eagleLeftClaw.GetComponent<tk2dSpriteAnimator>().Stop();
			eagleRightClaw.GetComponent<tk2dSpriteAnimator>().Stop();
			eagleLeftWing.GetComponent<tk2dSpriteAnimator>().Stop();
			eagleRightWing.GetComponent<tk2dSpriteAnimator>().Stop();
			
			AudioController.Play("S6C_Skyfall");
			
			fallCutscene.play();
		
			// Plays the impact sound when the cutscene reaches frame 145.
			fallCutscene.addTrigger(PlayImpactSFX, 145);
		
			// The cutscene ending hands off to LoadNextLevel.
			fallCutscene.on_stop_play += LoadNextLevel;
			
			//unshade after a short delay
			LeanTween.value(shader, ShadeFader, 1f, 0f, 0.5f).setDelay(0.3f);
		});
	}
	
	void PlayImpactSFX(GAFMovieClip _Clip) {
		AudioController.Play("S6C_Impact");
	}
	
	/// <summary>
	/// Unsubscribes first so the handler runs once, then loads Scene7 after a one-second delay.
	/// </summary>
	void LoadNextLevel(GAFMovieClip _Clip) {
		fallCutscene.on_stop_play -= LoadNextLevel;
		
		LeanTween.delayedCall(1f, delegate() {
			LoadLevel("Scene7");
		});
	}
	
	/// <summary>
	/// Only a tap routed here with Pichin as source grants the achievement. Other sources do
	/// nothing.
	/// </summary>
	public override void UpdateAchievementCriteria(GameObject source) {
		if(source == pichin)
			settings.RewardAchievement("ACH4_01");
	}
	
	/// <summary>
	/// Sets each scene and inherited reference field to null when this component is destroyed.
	/// </summary>
	void OnDestroy() {
		eagle = null;
		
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
		
		creamSubA = null;
		
		eagle = null;
		eagleHead = null;
		eagleLeftWing = null;
		eagleRightWing = null;
		eagleLeftClaw = null;
		eagleRightClaw = null;
		pichin = null;
		
		feather1 = null;
		feather2 = null;
		feather3 = null;
		
		featherSub1 = null;
		featherSub2 = null;
		featherSub3 = null;
		
		butterFeather1 = null;
		butterFeather2 = null;
		butterFeather3 = null;
		
		cloudLayer1 = null;
		cloudLayer2 = null;
		cloudLayer3 = null;
		
		chicky = null;
		cream = null;
		chickyAnim = null;
		creamAnim = null;
		creamSub = null;
		houseCrack = null;
	}
}
