/*
 * Drives one story level in which two characters, chicky and cream, get past a sleeping corgi,
 * fill a pail at a pump through a pipe puzzle, and are carried off by an eagle. Start loads the
 * Puzzle4 scene additively and plays a scripted prologue. After that, Tap turns button presses
 * into either a walk plus a trigger flag or a queued source object. LateUpdate fires the flagged
 * or queued action once the walker has stopped. Each action is a chain of tk2d AnimationCompleted
 * and AnimationEventTriggered callbacks, and each callback clears or replaces itself before the
 * next step. The puzzle result stored in puzzleRoute picks one of two endings, which Ending
 * records in PlayerPrefs through pathTaken.
 */
using System;
using UnityEngine;
using System.Collections;
using GAF.Core;

public class Scene5 : InteractionBase {

	/// <summary>
	/// Outcome codes that the pipe puzzle passes to SetPipePuzzleOutcome. ChickyPumpsWaterSecond
	/// and ChickyPumpsWaterThird compare puzzleRoute against them, and any value other than
	/// NORMAL_PRESSURE or HIGH_PRESSURE takes the no-water branch.
	/// </summary>
	public const int NO_WATER = 1;
	public const int NORMAL_PRESSURE = 2;
	public const int HIGH_PRESSURE = 3;
	/// <summary>
	/// Values for pathTaken. BluebirdHelpsChicky sets PATH_BLUEBIRD and PipeCapBursts sets
	/// PATH_RAIN. Ending uses them to choose which PlayerPrefs ending key to write.
	/// </summary>
	private const int PATH_BLUEBIRD = 1;
	private const int PATH_RAIN = 2;

	//--------------------Queue buttons--------------------\\
	public GameObject _button1;
	public GameObject _button2;
	public GameObject _button3;
	public GameObject _button4;
	public GameObject _button5;
	public GameObject _button6;
	public GameObject _button7;
	public GameObject _button8;
	public GameObject _button9;
	public GameObject _button10;
	public GameObject _button11;
	public GameObject _button12;
	public GameObject _button13;
	public GameObject _button14;

	public GameObject tempSnapspot;
	public GameObject prologueChicky;
	public GameObject prologueCream;
	/// <summary>
	/// GAF movie clip played in ChickyAndCreamGetsTakenByEagle. A trigger three frames before its
	/// end calls CutsceneUpdate, and its stop event destroys it through DeleteThisCutscene.
	/// </summary>
	public GAFMovieClip eagleCutscene;
	/// <summary>
	/// Separate animated objects that are shown while chicky's own renderer is off. A wears the
	/// bucket, B walks with the pail, C climbs on cream and handles the pail, and D works the pump.
	/// A, B and C are destroyed once their sequence is done.
	/// </summary>
	public GameObject chickySubA;
	public GameObject chickySubB;
	public GameObject chickySubC;
	public GameObject chickySubD;
	public GameObject creamSubB;
	public GameObject bluebird;
	public GameObject bluebirdOnHay;
	public GameObject ball;
	public GameObject eagle;
	public GameObject eagleShadow;
	public GameObject eagleDust;
	public GameObject leftBucket;
	public GameObject rightBucket;
	public GameObject rightBucket2;
	public GameObject greenPail;
	public GameObject pumpBasin;
	public GameObject pumpHandle;
	public GameObject pumpCap;
	public GameObject pumpCapSub;
	/// <summary>
	/// Halt point objects whose EventPushback and EventSneakPass components are switched on and off
	/// as the story advances, which changes what happens when chicky walks into them.
	/// </summary>
	public GameObject chickyHaltpointLeft;
	public GameObject chickyHaltpointRight;
	public GameObject creamHaltpoint;
	
	//----------------Puzzle Trigger respond----------------\\
	public bool _hasTriedToCross = false;

	//---------------------Independent--------------------\\
	public bool _plugIsOnFloor = false;
	/// <summary>
	/// _plugIsOnFloor is set by the first table shake, and _hasTriggeredPlug is set by
	/// ContinuePlugThePlug. Together they choose which of the three ShakeTheTable branches runs.
	/// </summary>
	public bool _hasTriggeredPlug = false;
	/// <summary>
	/// Makes ChickyDropsThePail a two-tap action. While the flag is false, a tap plays the drop
	/// clips and sets it. Once it is true, a tap starts the walk with the pail.
	/// </summary>
	bool _dropThePailTrigger = false;
	/// <summary>
	/// Set only at the end of BluebirdWantsWater. Until then, tapping _button7 shows a question
	/// emoticon instead of walking to the pump.
	/// </summary>
	public bool _canNowPump = false;
	/// <summary>
	/// Set by either ball drop. After that, the next CorgiChecksCreamOut call stops the repeating
	/// corgi glances.
	/// </summary>
	bool _corgiChaseBall = false;
	
	//-----------------------Queue------------------------\\
	bool _shakeTableTrigger = false;
	bool _pluginTrigger = false;
	/// <summary>
	/// _shakeTableTrigger, _wearBucketTrigger, _climbCreamTrigger, _pumpWaterTrigger and
	/// _helpCreamTrigger are set in Tap and polled in LateUpdate. The handler each one starts
	/// clears it first, so the action runs once per tap.
	/// </summary>
	bool _climbCreamTrigger = false;
	bool _wearBucketTrigger = false;
	bool _pumpWaterTrigger = false;
	bool _helpCreamTrigger = false;
	
	//-----------------Animations/Sprites-----------------\\
	tk2dSpriteAnimator corgiAnim;
	tk2dSpriteAnimator zzz;
	/// <summary>
	/// These animators are filled in Start by matching object names, and a name that is not found
	/// leaves its field null.
	/// </summary>
	tk2dSpriteAnimator tableAnim;
	tk2dSpriteAnimator plugAnim;
	tk2dSpriteAnimator shelfAnim;
	tk2dSpriteAnimator bowlAnim;
	tk2dSpriteAnimator chickyPSubAnim;
	tk2dSpriteAnimator creamPSubAnim;

	/// <summary>
	/// X coordinate used twice: Tap walks the player here before WearTheBucket, and WearTheBucket
	/// moves chicky here again after switching to the bucket library.
	/// </summary>
	float _chickyBucketPos = 385.8015f;
	/// <summary>
	/// Sprite put on chicky's own renderer when the WearBucket clip on chickySubA completes, so the
	/// visible frame stays the same when the renderers swap back.
	/// </summary>
	string chickySpriteName = "Butter_WearBucket_52";

	/// <summary>
	/// Container of the additively loaded puzzle, found by tag in StartPipePuzzle.
	/// SetPipePuzzleOutcome either moves it away or destroys it.
	/// </summary>
	GameObject pipePuzzle;
	/// <summary>
	/// Zero until SetPipePuzzleOutcome stores one of the outcome codes.
	/// </summary>
	int puzzleRoute = 0;
	/// <summary>
	/// Zero until a route is taken. With zero, Ending writes neither ending key but still unlocks
	/// the next chapter.
	/// </summary>
	int pathTaken = 0;

	//-----------------Basic Scene Calls------------------\\
	void Start () {
		
		// Loads the puzzle scene on top of this one so its container already exists when
		// StartPipePuzzle looks it up by tag.
		Application.LoadLevelAdditive("Puzzle4");
		
		AudioController.PlayMusic("SA_Background");
		
		GameObject[] allAnimations = GameObject.FindGameObjectsWithTag("ToBeChanged");
		// Assigns each animator field from the inherited animations collection by exact object
		// name. Objects with other names are skipped.
		foreach(GameObject ani in animations) {
			if(ani.name.Equals("Corgi")) {
				corgiAnim = ani.GetComponent<tk2dSpriteAnimator>();
			} else if(ani.name.Equals("Zzz")) {
				zzz = ani.GetComponent<tk2dSpriteAnimator>();
			} else if(ani.name.Equals("Table")) {
				tableAnim = ani.GetComponent<tk2dSpriteAnimator>();
			} else if(ani.name.Equals("Plug")) {
				plugAnim = ani.GetComponent<tk2dSpriteAnimator>();
			} else if(ani.name.Equals("Shelf")) {
				shelfAnim = ani.GetComponent<tk2dSpriteAnimator>();
			} else if(ani.name.Equals("Bowl")) {
				bowlAnim = ani.GetComponent<tk2dSpriteAnimator>();
			}
		}
		
		// The first tagged object named SHADER becomes the target that ShadeFader tweens when the
		// puzzle opens and closes.
		foreach(GameObject go in allAnimations) {
			if(go.name.Equals(SHADER)) {
				shader = go;
				break;
			}
		}
		
		chickyPSubAnim = prologueChicky.GetComponent<tk2dSpriteAnimator>();
		creamPSubAnim = prologueCream.GetComponent<tk2dSpriteAnimator>();
		
		// Set back to false in PlayCross2 and when the climb onto cream finishes, so calls to
		// ReinstateWithCheck made before and after those points can behave differently.
		_reinstateWithHandler = true;
		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
		// Begin waits one second before PlayPrologue starts.
		StartCoroutine(Begin());
	}
	
	IEnumerator Begin() {
		
		yield return new WaitForSeconds(1f);
		PlayPrologue();
	}

	/// <summary>
	/// Reached when chicky's first pump clip completes. The shade fades from 0 to 0.5 over 0.5
	/// seconds, and only when that fade completes does the puzzle's Begin run, so the puzzle starts
	/// behind a fully faded scene.
	/// </summary>
	void StartPipePuzzle() {

		ActivatePuzzle();
		pipePuzzle = GameObject.FindGameObjectWithTag("PuzzleContainer");
		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToPuzzleCamera();
		LeanTween.value(shader, ShadeFader, 0f, 0.5f, 0.5f).setOnComplete(() => {
			
			pipePuzzle.GetComponentInChildren<Puzzle4>().Begin();
		});
	}

	/// <summary>
	/// Public entry point for the puzzle to report its result. It hands control back to the scene
	/// camera and continues the pump sequence.
	/// </summary>
	public void SetPipePuzzleOutcome(int pathway) {

		DeactivatePuzzle();
		// Must be stored before ChickyPumpsWaterSecond runs below, because that method branches on
		// puzzleRoute.
		this.puzzleRoute = pathway;
		// Without water the puzzle is moved 2000 units up and kept rather than destroyed. Every
		// other route destroys it.
		if(pathway == NO_WATER) {
			
			// On this route no button is switched off and _canNowPump stays true, so tapping
			// _button7 again reruns StartPipePuzzle, whose tag lookup finds this same container.
			pipePuzzle.transform.position = new Vector3(pipePuzzle.transform.position.x, pipePuzzle.transform.position.y + 2000, pipePuzzle.transform.position.z);
		}
		else {
			
			Destroy(pipePuzzle);
		}

		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToSceneCamera();
		ChickyPumpsWaterSecond();

		// On routes that destroyed the container, Unity's Destroy only takes effect after the
		// current frame, so the Puzzle4 inside it can still be found here to mute its sounds.
		FindObjectOfType<Puzzle4>().MuteAllPuzzleSFX();
		// Reverses the fade that StartPipePuzzle applied, going from 0.5 back to 0 over 0.5
		// seconds.
		LeanTween.value(shader, ShadeFader, 0.5f, 0f, 0.5f);
	}

	/// <summary>
	/// Puts the scene into the state just before chicky climbs on cream. Both characters become
	/// visible and stop at x -370, the corgi sleeps, the right halt point is off, and _button6 is
	/// enabled.
	/// </summary>
	void PlayCross() {

		chicky.renderer.enabled = true;
		cream.renderer.enabled = true;
		leftBucket.renderer.enabled = true;
		// Assigning a Vector2 here also sets chicky's z to 0.
		chicky.transform.position = new Vector2(-370f, chicky.transform.position.y);
		chicky.GetComponent<Movement>().StopInPlace();
		// Cream takes chicky's new x so the two stand together, which is what the _button6 branch
		// in Tap checks with BothAreTogether.
		cream.transform.position = new Vector3(chicky.transform.position.x, cream.transform.position.y, cream.transform.position.z);
		cream.GetComponent<Movement>().StopInPlace();
		corgiAnim.Play("S5_CorgiSleeping");
		chickyHaltpointRight.SetActive(false);
		
		ReinstateWithCheck();

		_button6.GetComponent<HitButton>().SetCondition(true);
		Camera.main.GetComponent<CameraTracker>().enabled = true;
	}

	/// <summary>
	/// Puts the scene into the state that WearPailAndMoveEnd leaves behind. Cream is stuck in the
	/// pail at x -8.581939, the corgi glances repeat, and the right halt point pushes chicky back.
	/// </summary>
	void PlayCross2() {

		cream.renderer.enabled = true;
		chicky.renderer.enabled = true;
		greenPail.renderer.enabled = false;
		rightBucket2.renderer.enabled = true;

		cream.transform.position = new Vector3(-8.581939f, cream.transform.position.y + 1f, cream.transform.position.z);
		// Movement is enabled only long enough for StopInPlace to run, then disabled again so
		// cream cannot walk while stuck in the pail.
		cream.GetComponent<Movement>().enabled = true;
		cream.GetComponent<Movement>().StopInPlace();
		cream.GetComponent<Movement>().enabled = false;
		creamAnim.Play("StruggleInPail");
		// CorgiChecksCreamOut first runs after 1.5 seconds, then every 2.5 seconds, until
		// _corgiChaseBall makes it cancel itself.
		InvokeRepeating("CorgiChecksCreamOut", 1.5f, 2.5f);
		
		chickyHaltpointRight.SetActive(true);
		// Switches the right halt point from sneaking past to pushing back 100 units, the same
		// setup WearPailAndMoveEnd applies.
		chickyHaltpointRight.GetComponent<EventSneakPass>().enabled = false;
		chickyHaltpointRight.GetComponent<EventPushback>().enabled = true;
		chickyHaltpointRight.GetComponent<EventPushback>().PlayBothStory(false);
		chickyHaltpointRight.GetComponent<EventPushback>()._pushbackDistance = 100;

		creamHaltpoint.GetComponent<EventPushback>().enabled = false;

		bluebird.GetComponent<S5Bluebird>().EnableFloor();

		_reinstateWithHandler = false;
		ReinstateWithCheck();
		Camera.main.GetComponent<CameraTracker>().enabled = true;
	}

	/// <summary>
	/// Each frame, fires at most one pending action, and only after the relevant walker has
	/// stopped, so actions never start mid-walk.
	/// </summary>
	void LateUpdate() {

		// A queued source takes precedence over the trigger flags. Clearing _queueIsPresent before
		// ExecuteQueue makes it run once.
		if(_queueIsPresent) {

			if(movement.IsWalking() == false) {

				_queueIsPresent = false;
				ExecuteQueue(_interactionQueue);
			}
		}
		else {

			// The flags are checked in a fixed order, so if two were set at once, only the
			// earliest in this chain would fire on a given frame.
			if(_shakeTableTrigger == true) {
				
				if(player.GetComponent<Movement>().IsWalking() == false) {
					
					ShakeTheTable();
				}
			}
			else if(_wearBucketTrigger == true) {
				
				if(player.GetComponent<Movement>().IsWalking() == false) {
					
					WearTheBucket();
				}
			}
			else if(_climbCreamTrigger == true) {
				
				// The climb waits until both characters have stopped. Cream must also be at x
				// -370, either exactly or within the 5 unit margin passed to TheseTwoAreNear,
				// because the walk may not end on exactly -370.
				if(chicky.GetComponent<Movement>().IsWalking() == false && cream.GetComponent<Movement>().IsWalking() == false) {
					
					if(cream.transform.position.x == -370 || TheseTwoAreNear(-370f, cream, 5f)) {
						
						ChickyClimbsOnCream();
					}
				}
			}
			else if(_pumpWaterTrigger == true) {
				
				if(player.GetComponent<Movement>().IsWalking() == false) {
					
					ChickyPumpsWaterFirst();
				}
			}
			else if(_helpCreamTrigger == true) {
				
				if(player.GetComponent<Movement>().IsWalking() == false) {
					
					ChickyHelpsCreamUp();
				}
			}
		}
	}

	/// <summary>
	/// Handles a tap on any scene button. Input is blocked and the UI hidden first. Buttons 1, 4,
	/// 6, 7 and 13 start their action here, and every other source is queued for ExecuteQueue once
	/// the player stops walking.
	/// </summary>
	public override void Tap(GameObject source) {

		blocker.BlockAllInput();
		UI_Handler.SetVisible(false);
		HideFloorButtonsOnLevel(movement.GetFloorLevel());
		
		if(source == this._button1) {

			// Walks to the table at x 246.5549. LateUpdate runs ShakeTheTable when the walk ends.
			MovePlayerTo(246.5549f);
			_shakeTableTrigger = true;

		} else if(source == this._button4) {

			MovePlayerTo(_chickyBucketPos);
			_wearBucketTrigger = true;
			
		} else if(source == this._button6) { 
			
			// Climbing needs both characters together within the 20 unit margin. Otherwise chicky
			// only tries to jump and fails.
			if(BothAreTogether(20f)) {
				
				if(!TheseTwoAreNear(-370f, cream, 5f)) {
					
					//Cream needs to be called up first
					
					creamAnim.Play("StandUp");
					// When cream is not yet at x -370, it first plays StandUp. Only when that clip
					// completes does it start walking and the climb trigger get set, so LateUpdate
					// cannot fire the climb before cream has moved.
					creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
						creamAnim.AnimationCompleted = null;

						cream.GetComponent<Movement>().enabled = true;
						MoveCharacterTo(cream, -370);	
						_climbCreamTrigger = true;
					};
				}
				else {
					
					_climbCreamTrigger = true;
				}
				
				MovePlayerTo(-370f);
				// Disabled right away so the climb cannot be requested twice.
				_button6.GetComponent<HitButton>().SetCondition(false);
			}
			else {
				
				TryToReachUp();
			}
			
		} else if(source == this._button7) { 
			
			// The pump only works after the bluebird has asked for water. Before that, chicky only
			// looks at the camera.
			if(this._canNowPump == true) {

				MoveCharacterTo(chicky, 531.5389f);
				_pumpWaterTrigger = true;
			}
			else {
				
				LookAtTheCamera();
			}

		} else if(source == this._button13) {

			MoveCharacterTo(chicky, 58f);
			_helpCreamTrigger = true;
			
		} else {
			
			// Buttons 11 and 14 are queued without moving the player. For other sources, a new
			// walk starts only when the current destination is not already within 10 units of the
			// source.
			if(source != this._button11 && source != this._button14) {
				
				if(TheseTwoAreNear(movement.GetDestination(), source, 10f) == false) {
					
					MovePlayerTo(source.transform.position.x);
				}
			}
			
			_queueIsPresent = true;
			_interactionQueue = source;
		}
	}

	/// <summary>
	/// Runs the queued source's action after the walk from Tap has finished. Buttons without a case
	/// here do nothing.
	/// </summary>
	void ExecuteQueue(GameObject source) {

		if(source == this._button2) {

			// The plug can only be plugged in after a table shake has dropped it to the floor.
			if(_plugIsOnFloor == false) {
				
				LookAtTheCamera();
			} else {
				
				PlugThePlug();
			}
		} else if(source == this._button3 || source == this._button12) {
			
			TryToReachUp();
		} else if(source == this._button5) {

			//Too big situation
			StoryBubblePlay("SS5_CannotFitBucket", 0.5f, 0.5f);
			AudioController.Play("S5C_CreamPailCannotFit", 1f, 0.5f, 0f);
		} else if(source == this._button8) {
			
			//Take pail from high place
			ChickyGetsThePail();
		} else if(source == this._button9) {

			//Drop the pail like its hot
			ChickyDropsThePail();
		} else if(source == this._button10) {

			ThinkOfSister();
		} else if(source == this._button11) {

			BluebirdWantsWater();
		} else if(source == this._button14) {

			bluebird.GetComponent<S5Bluebird>().TapBluebird();
		}
	}

	/// <summary>
	/// Starts the prologue by playing the corgi's default clip. When that clip completes, the
	/// camera eases to x -205 over 2 seconds and the chicky and cream sequence begins. The handler
	/// clears itself so it fires once.
	/// </summary>
	void PlayPrologue() {

		corgiAnim.Play();
		AudioController.Play("S5_DogYawn", 1f, 0f, 0f);

		corgiAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			
			LeanTween.moveX (Camera.main.gameObject, -205f, 2f).setEase (LeanTweenType.easeOutQuad);
			PrologueFocusOnChickyCream();
			corgiAnim.AnimationCompleted = null;
		};
	}

	/// <summary>
	/// Runs two independent chains at once, one for prologueChicky and one for prologueCream.
	/// Chicky's chain ends by hiding prologueChicky and calling PrologueEnd, while cream's chain
	/// only walks cream off and hides it. Each chain moves from clip to clip inside tween and
	/// animation callbacks.
	/// </summary>
	void PrologueFocusOnChickyCream() {

		// Part1 plays while chicky moves 89.75 units right over 2 seconds. Part2 then waits for
		// its first animation event before walking a further 166 units.
		chickyPSubAnim.Play("S5_Prologue_Part1");
		LeanTween.moveX(prologueChicky, prologueChicky.transform.position.x + 89.75f, 2f).setOnComplete(() => {
			
			chickyPSubAnim.Play("S5_Prologue_Part2");
			AudioController.Stop("S5_ChickyWalk", 0.5f);
			// This handler is assigned inside the tween's completion, 2 seconds later. The null
			// assignment after the tween call runs at once and so does not remove it.
			chickyPSubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
			
				AudioController.Play("S5_ChickyWalk", 1f, 0f, 0f);
				LeanTween.moveX(prologueChicky, prologueChicky.transform.position.x + 166f, 2f).setOnComplete(() => {
					
					AudioController.Stop("S5_ChickyWalk", 0.3f);
					chickyPSubAnim.Play("S5_Prologue_Part3");
					chickyPSubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator h, tk2dSpriteAnimationClip i, int y) {
						
						// The event code is read from the current frame of the current clip. Codes
						// other than 1 and 2 are ignored.
						tk2dSpriteAnimationFrame j = chickyPSubAnim.CurrentClip.GetFrame(chickyPSubAnim.CurrentFrame);
							

						switch(j.eventInt) {
							
						case 1:
							AudioController.Play("S5_ChickyGasp", 1f, 0f, 0f);
							break;
							
						case 2:
							// Fixed destination of 96.42948, -202.6211. When it is reached, the
							// corgi lies down and yawns, and Part4 plays.
							Vector3 p = new Vector3(96.42948f, -202.6211f, prologueChicky.transform.position.z);
							LeanTween.move(prologueChicky, p, 3.0f).setOnComplete(() => {	
								
								corgiAnim.Stop();
								corgiAnim.Play("S5_CorgiLayDownYawn");
								AudioController.Play("S5_DogYawn", 1f, 0f, 0f);
								AudioController.Play("S5_ChickyRunAwayWhenDogYawn", 1f, 0f, 0f);
								AudioController.Play("S5_CreamRunAwayFromDog", 1f, 0f, 0f);
								// After the lie-down clip, the snore starts only if it is not
								// already playing. The sleeping clip's events then replay the zzz
								// animation, and this completion handler clears itself.
								corgiAnim.AnimationCompleted = delegate(tk2dSpriteAnimator k, tk2dSpriteAnimationClip l) {

									if(!AudioController.IsPlaying("S5_DogSnore")) {
										AudioController.Play("S5_DogSnore", 1f, 0f, 0f);
									}
									corgiAnim.Play("S5_CorgiSleeping");

									corgiAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int f) {
										zzz.GetComponent<tk2dSpriteAnimator>().Play();
									};
									
									corgiAnim.AnimationCompleted = null;
								};
						
								chickyPSubAnim.Play("S5_Prologue_Part4");
								// Part4's first event pans the camera to local x 320.1179 and
								// clears itself. The clip's completion hides prologueChicky and
								// ends the prologue.
								chickyPSubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator t, tk2dSpriteAnimationClip u, int z) {
									LeanTween.moveLocalX (Camera.main.gameObject, 320.1179f, 0.8f).setEase (LeanTweenType.easeOutQuad);
									chickyPSubAnim.AnimationEventTriggered = null;
								};

								chickyPSubAnim.AnimationCompleted = delegate(tk2dSpriteAnimator w, tk2dSpriteAnimationClip x) {
									
									prologueChicky.SetActive(false);
									PrologueEnd();
								};
							});
							
							// Cleared as soon as code 2 is handled, so later Part3 events cannot
							// start a second move. The Part4 handler is assigned later, in the
							// tween completion.
							chickyPSubAnim.AnimationEventTriggered = null;
							break;
							
						default:
							break;
						}
					};
				});
				
				// Cleared right after the second walk starts, so further Part2 events do not start
				// more walks. The Part3 handler is set only when that walk completes.
				chickyPSubAnim.AnimationEventTriggered = null;
			};
		});
		
		chickyPSubAnim.AnimationEventTriggered = null;
		
		AudioController.Play("S5C_Prologue", 1f, 0f, 0f);

		creamPSubAnim.Play("S5_Prologue_Part1");
		// Cream's chain starts from its first Part1 event. It moves 153.8 right and 8 up over 2.3
		// seconds, then in Part2 reacts to event codes 1, 2 and 3. The dest variable is captured
		// and reused by each later move.
		creamPSubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
			
			Vector3 dest = new Vector3(prologueCream.transform.position.x + 153.8f, prologueCream.transform.position.y + 8f, prologueCream.transform.position.z);
			LeanTween.move(prologueCream, dest, 2.3f).setOnComplete(() => {
				
				//Cream reaches second portion

				AudioController.Stop("S5C_Prologue", 0.3f);
				creamPSubAnim.Play("S5_Prologue_Part2");
				
				creamPSubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator i, tk2dSpriteAnimationClip r, int s) {

					tk2dSpriteAnimationFrame m = creamPSubAnim.CurrentClip.GetFrame(creamPSubAnim.CurrentFrame);
					
					switch(m.eventInt) {
						
					case 1:

						AudioController.Play("S5_CreamGaspAtDogWithFootsteps", 1f, 0f, 0f);
						break;
						
					case 2:
						
						AudioController.Play("S5_CreamBehindChickyShush", 1f, 0f, 0f);
						break;
						
					case 3:
						
						// Code 3 moves cream 108.85 right and 16 down over 1.6 seconds. Part3's
						// first event then sends it 341.5 left over 0.8 seconds and deactivates
						// prologueCream.
						dest = new Vector3(prologueCream.transform.position.x + 108.85f, prologueCream.transform.position.y - 16f, prologueCream.transform.position.z);
						LeanTween.move(prologueCream, dest, 1.6f).setOnComplete(() => {
							
							//Cream leaves the scene
							creamPSubAnim.Play("S5_Prologue_Part3");
							creamPSubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator e, tk2dSpriteAnimationClip j, int p) {
								dest = new Vector3(prologueCream.transform.position.x - 341.5f, prologueCream.transform.position.y + 8f, prologueCream.transform.position.z);
								LeanTween.move(prologueCream, dest, 0.8f).setOnComplete(() => {
								
									prologueCream.SetActive(false);
								});
								
								creamPSubAnim.AnimationEventTriggered = null;
							};
						});
						
						creamPSubAnim.AnimationEventTriggered = null;
						break;
						
					default:

						break;
					}
				};
			});
			
			// Cleared after the first Part1 event so the first move starts only once. The Part2
			// handler replaces it only when that move completes.
			creamPSubAnim.AnimationEventTriggered = null;
		};
	}

	/// <summary>
	/// Event handler with the tk2d event signature that maps codes 0 to 6 to prologue sounds, the
	/// corgi lying down, a camera pan and PrologueEnd. Unlike the inline handlers, it reads the
	/// frame from the clip and frame number it receives, and it logs any other code as a warning.
	/// </summary>
	void PrologueAnimationTriggers(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {
		
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);
		switch(frame.eventInt) {
			
		case 0:
			
			AudioController.Play("S5_ChickyWalk", 1f, 0f, 0f);
			break;
			
		case 1:
			
			AudioController.Play("S5_ChickyGaspAtDog", 1f, 0f, 0f);
			break;
			
		case 2:
			
			AudioController.Play("S5_CreamGaspAtDog", 1f, 0f, 0f);
			break;
		case 3:

			AudioController.Play("S5_CreamBehindChickyShush", 1f, 0f, 0f);
			AudioController.Play("S5_ChickyWalk", 1f, 0f, 0f);
			break;
			
		case 4:

			corgiAnim.Stop();
			corgiAnim.Play("S5_CorgiLayDownYawn");
			AudioController.Play("S5_DogYawn", 1f, 0f, 0f);
			AudioController.Play("S5_ChickyRunAwayWhenDogYawn", 1f, 0f, 0f);
			AudioController.Play("S5_CreamRunAwayFromDog", 1f, 0f, 0f);
			corgiAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
		
				if(!AudioController.IsPlaying("S5_DogSnore")) {
					AudioController.Play("S5_DogSnore", 1f, 0f, 0f);
				}
				corgiAnim.Play("S5_CorgiSleeping");

				corgiAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int c) {
					zzz.GetComponent<tk2dSpriteAnimator>().Play();
				};
				
				corgiAnim.AnimationCompleted = null;
			};
			
			break;
			
		case 5:
			
			LeanTween.moveLocalX (Camera.main.gameObject, 320.1179f, 0.7f).setEase (LeanTweenType.easeOutQuad);
			break;
			
		case 6:
			
			AudioController.Stop("S5_ChickyWalk");
			PrologueEnd();
			break;
			
		default:
			
			CustomLogger.Log("[Scene5.cs] Warning: Frame " + frameNo + "\'s invalid event code: " + frame.eventInt);
			break;
		}
	}

	/// <summary>
	/// Hands over from the prologue sprites to the playable characters. Both become visible, cream
	/// sits, and camera tracking and LookAtActiveChar are switched on.
	/// </summary>
	void PrologueEnd() {
		
		chicky.renderer.enabled = true;
		cream.renderer.enabled = true;
		creamAnim.Play("SitDown");
		ReinstateWithCheck();
		
		FindObjectOfType<LookAtActiveChar>().enabled = true;
		Camera.main.GetComponent<CameraTracker>().enabled = true;
	}

	/// <summary>
	/// Has three outcomes that depend on the plug flags. If the plug is still up, the shake drops
	/// it and enables _button2. If it is down but not plugged in, the table only shakes. If it is
	/// plugged in, the bucket is shaken off.
	/// </summary>
	void ShakeTheTable() {

		GameObject table = tableAnim.gameObject;

		_shakeTableTrigger = false;
		// FlipSprite(true) is applied only while chicky faces right. PlugThePlug makes the same
		// call after its TurnLeft clip.
		if(chicky.GetComponent<Movement>().IsFacingRight() == true) {
			
			chicky.GetComponent<Movement>().FlipSprite (true);
		}
		Vector3 initialTableLoc = table.transform.position;
		// The table is moved to z -1 for the shake. The saved position is put back when chicky's
		// shake clip completes.
		table.transform.position = new Vector3 (table.transform.position.x, table.transform.position.y, -1f);
		
		if(_plugIsOnFloor == false) {
			
			chickyAnim.Play ("ShakeTable");

			chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
				
				tableAnim.Play ("S5_TTableShakeBefore");
				AudioController.Play ("S5_TableShake", 1.0f, 0f, 0f);
				plugAnim.Play ("S5_TPlugFall");
				chickyAnim.AnimationEventTriggered = null;
			};
			
			// Set when the shake starts, not when the plug has landed, and the plug button is
			// enabled at the same moment.
			_plugIsOnFloor = true;
			_button2.GetComponent<HitButton> ().SetCondition (true);
			
		} else {
			
			if(_hasTriggeredPlug == true) {

				// This branch uses its own completion handler, which puts the plug at z 3, and
				// returns early. Without the return, the shared handler below would overwrite it
				// and use z 2.
				ShakeTheBucketOffTheTable();

				chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
					
					table.transform.position = initialTableLoc;
					plugAnim.transform.position = new Vector3(plugAnim.transform.position.x, plugAnim.transform.position.y, 3f);
					ReinstateWithCheck();
					chickyAnim.AnimationCompleted = null;
				};
				return;
			}
			else {

				chickyAnim.Play ("ShakeTable");
				chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
					
					tableAnim.Play ("S5_TTableShakeBefore");
					AudioController.Play ("S5_TableShake", 1.0f, 0f, 0f);
					chickyAnim.AnimationEventTriggered = null;
				};
			}
		}

		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			
			table.transform.position = initialTableLoc;
			plugAnim.transform.position = new Vector3(plugAnim.transform.position.x, plugAnim.transform.position.y, 2f);
			ReinstateWithCheck();
			chickyAnim.AnimationCompleted = null;
		};
	}

	/// <summary>
	/// Turns chicky to the left first when it faces right, then continues.
	/// </summary>
	void PlugThePlug() {
		
		_pluginTrigger = false;
		if(chicky.GetComponent<Movement>().IsFacingRight() == true) {

			chickyAnim.Play ("TurnLeft");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				chicky.GetComponent<Movement>().FlipSprite (true);
				ContinuePlugThePlug ();
			};
		} else {
			
			ContinuePlugThePlug ();
		}
	}

	/// <summary>
	/// Plays chicky's plug-in clip together with the plug's clip. Event 0 plays the socket sound,
	/// and event 1 starts the table shaking on the machine and clears the handler.
	/// _hasTriggeredPlug is set at once, so the next table shake takes the bucket branch.
	/// </summary>
	void ContinuePlugThePlug() {

		chickyAnim.Play ("PlugIn");
		plugAnim.Play ("S5_TPlugPlugin");
		
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
			
			tk2dSpriteAnimationFrame frame = chickyAnim.CurrentClip.GetFrame(chickyAnim.CurrentFrame);
				
			switch(frame.eventInt) {
				
			case 0:
				
				AudioController.Play("S5_PlugSocket", 1f, 0f, 0f);
				break;
				
			case 1:
				
				tableAnim.Play ("S5_TTableShakeOnMachine");
				AudioController.Play ("S5_TableShakeMachine", 1.0f, 0f, 0f);
				chickyAnim.AnimationEventTriggered = null;
				break;
				
			default:
				
				CustomLogger.Log("[Scene5.cs] Warning: PlugThePlug() invalid frame event code: " + frame.eventInt);
				break;
			}
		};
		
		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			
			ReinstateWithCheck();
			chickyAnim.AnimationCompleted = null;
		};
		
		_hasTriggeredPlug = true;
		_button2.GetComponent<HitButton>().SetCondition(false);
	}

	/// <summary>
	/// Nested chain. Chicky's first shake event starts the table's After clip, and the table's own
	/// events play the fall sound (0) and show rightBucket (1). When the table clip completes, the
	/// ball becomes visible.
	/// </summary>
	void ShakeTheBucketOffTheTable() {

		chickyAnim.Play ("ShakeTable");
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {

			tableAnim.Play ("S5_TTableShakeAfter");
			AudioController.Play ("S5_TableShake", 1.0f, 0f, 0f);
			
			tableAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int g) {
				
				tk2dSpriteAnimationFrame frame = tableAnim.CurrentClip.GetFrame(tableAnim.CurrentFrame);
				CustomLogger.Log("[Scene5.cs] Info: ShakeTheBucketOffTheTable() frame event code: " + frame.eventInt);
				
				switch(frame.eventInt) {
				case 0:

					AudioController.Play("S5_BucketFallDown", 1f, 0f, 0f);
					break;
					
				case 1:
					
					rightBucket.renderer.enabled = true;
					tableAnim.AnimationEventTriggered = null;
					break;
					
				default:
					
					CustomLogger.Log("[Scene5.cs] Warning: ShakeTheBucketOffTheTable() invalid frame event code: " + frame.eventInt);
					break;
				}
			};
			
			chickyAnim.AnimationEventTriggered = null;
		};

		tableAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {

			tableAnim.AnimationCompleted = null;
			ball.renderer.enabled = true;
		};
		
		// The table can no longer be used, button 3 stops responding, and the bucket on the floor
		// becomes tappable.
		_button1.GetComponent<HitButton>().SetCondition(false);
		_button1.SetActive(false);
		_button3.GetComponent<HitButton>().SetCondition(false);
		_button4.GetComponent<HitButton>().SetCondition(true);
		
		// FindGameObjectsWithTag returns only active objects, so each snapping spot active at this
		// moment is switched off.
		GameObject[] snapspots = GameObject.FindGameObjectsWithTag("SnappingSpot");
		foreach(GameObject spot in snapspots) {
			
			spot.SetActive(false);
		}
	}

	/// <summary>
	/// Turns chicky to face right if needed, then swaps chicky's renderer for chickySubA while the
	/// WearBucket clip plays. The movement library is switched to the bucket one, and chicky walks
	/// to _chickyBucketPos.
	/// </summary>
	void WearTheBucket() {
		
		_wearBucketTrigger = false;
		_button1.SetActive(false);
		
		Movement chickyMove = chicky.GetComponent<Movement>();
		tk2dSpriteAnimator chickySubAnim = chickySubA.GetComponent<tk2dSpriteAnimator>();
		if(chickyMove.IsFacingRight() == false) {

			chickyAnim.Play("TurnLeft");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {

				chickyMove.FlipSprite(false);

				chickySubAnim.Play("WearBucket");
				chicky.renderer.enabled = false;
				chickySubA.renderer.enabled = true;
				rightBucket.renderer.enabled = false;
				chickyMove.SetLibrary(Movement.BUCKET_LIBRARY);
				MoveCharacterTo(chicky, _chickyBucketPos);
			};
		}
		else {

			chickySubAnim.Play("WearBucket");
			chicky.renderer.enabled = false;
			chickySubA.renderer.enabled = true;
			rightBucket.renderer.enabled = false;
			chickyMove.SetLibrary(Movement.BUCKET_LIBRARY);
			MoveCharacterTo(chicky, _chickyBucketPos);
		}

		chickySubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
			AudioController.Play("S5_ChickyWearBucket", 1f, 0f, 0f);
			chickySubAnim.AnimationEventTriggered = null;
		};
		
		// Play followed by Stop selects the WearBucket clip on chickyAnim without leaving it
		// running. SetSprite then fixes the shown frame before chicky's own renderer returns and
		// chickySubA is destroyed.
		chickySubAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {

			chickyAnim.Stop();
			chickyAnim.Play("WearBucket");
			chickyAnim.Stop();
			chicky.GetComponent<tk2dSprite>().SetSprite(chickySpriteName);
			
			ReinstateWithCheck();
			chickySubAnim.AnimationCompleted = null;
			chicky.renderer.enabled = true;
			chickySubA.renderer.enabled = false;
			Destroy(chickySubA);
		};
		
		// With the bucket on, the right halt point lets chicky sneak past instead of pushing it
		// back, and _button4 is switched off.
		chickyHaltpointRight.GetComponent<EventPushback>().enabled = false;
		chickyHaltpointRight.GetComponent<EventPushback>().PlayBothStory(false);
		chickyHaltpointRight.GetComponent<EventSneakPass>().enabled = true;
		_button4.GetComponent<HitButton>().SetCondition(false);
	}

	/// <summary>
	/// Reached through RequestTakeOffTheBucket. The story bubble sprite is mirrored for the
	/// PassMonster clip and un-mirrored after the bubble shrinks to zero. The normal library is
	/// restored and leftBucket becomes visible.
	/// </summary>
	void TakeOffTheBucket() {

		Movement chickyMove = chicky.GetComponent<Movement>();
		storyAnimator = storyBubble.GetComponentInChildren<tk2dSpriteAnimator>();
		chickyMove.FlipSprite(false);
		storyAnimator.GetComponent<tk2dSprite>().FlipX = true;
		chickyAnim.Play("TakeOffTheBucket");
		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {

			ShowStoryBubble(0.3f);
			storyAnimator.Play("SS5_PassMonster");
			AudioController.Play("SS5_PassMonster", 1f, 0f, 0f);
			storyAnimator.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d) {

				LeanTween.scale(storyBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(0.5f).setOnComplete(() => {
					
					storyAnimator.GetComponent<tk2dSprite>().FlipX = false;
					ToneUpBGM();
					ReinstateWithCheck();
				});
				chicky.GetComponent<Movement>().SetLibrary(Movement.NORMAL_LIBRARY);
				leftBucket.renderer.enabled = true;
				
				storyAnimator.AnimationCompleted = null;
			};
			
			chickyAnim.AnimationCompleted = null;
		};
		
		// From here the left halt point is active, the right one is off, and buttons 5 and 6 can
		// be used.
		chickyHaltpointLeft.SetActive(true);
		chickyHaltpointRight.SetActive(false);
		_button5.GetComponent<HitButton>().SetCondition(true);
		_button6.GetComponent<HitButton>().SetCondition(true);
	}

	/// <summary>
	/// Player movement stays off from here until the second pail tap in ChickyDropsThePail turns it
	/// back on. If cream's current clip is not SitDown, cream sits first and the climb waits for
	/// that clip to complete.
	/// </summary>
	void ChickyClimbsOnCream() {
		
		_climbCreamTrigger = false;
		
		movement.SetCanMove(false);

		if(!creamAnim.CurrentClip.name.Equals("SitDown")) {
			
			creamAnim.Play("SitDownNoIdle");
			creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				
				ChickyClimbsOnCreamPartTwo();
				creamAnim.AnimationCompleted = null;
			};
		}
		else {
			
			ChickyClimbsOnCreamPartTwo();
		}
	}
	
	/// <summary>
	/// chickySubC is placed at chicky's position and shown in its place. If chicky does not face
	/// right, it plays TurnRight and cream plays BeingClimbedOn before the climb. Both branches end
	/// by enabling _button8 and setting _reinstateWithHandler to false.
	/// </summary>
	void ChickyClimbsOnCreamPartTwo() {
		
		chickySubC.transform.position = chicky.transform.position;
		chicky.renderer.enabled = false;
		chickySubC.renderer.enabled = true;
		tk2dSpriteAnimator subCAnim = chickySubC.GetComponent<tk2dSpriteAnimator>();
		chickySubC.GetComponent<tk2dSprite>().FlipX = false;
		
		if(chicky.GetComponent<Movement>().IsFacingRight()){

			AudioController.Play("S5_ChickyClimbOnCream", 1f, 1f, 0f);
			subCAnim.Play("ClimbOnCream");

			subCAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {

				_button8.GetComponent<HitButton>().SetCondition(true);
				_reinstateWithHandler = false;
				
				ReinstateWithCheck();
				subCAnim.AnimationCompleted = null;
			};
		}
		else{
			
			subCAnim.Play("TurnRight");
			subCAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				
				AudioController.Play("S5_ChickyClimbOnCream", 1f, 1f, 0f);
				subCAnim.Play("ClimbOnCream");

				subCAnim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d) {
					
					_button8.GetComponent<HitButton>().SetCondition(true);
					_reinstateWithHandler = false;
					
					ReinstateWithCheck();
					subCAnim.AnimationCompleted = null;
				};

				creamAnim.Play("BeingClimbedOn");
			};
		}
	}

	/// <summary>
	/// The pail is hidden from its shelf while chickySubC's GetPail clip plays. _button9 is enabled
	/// when the clip completes. Cream looks toward the pail from whichever side it faces, and its
	/// sprite is then un-mirrored.
	/// </summary>
	void ChickyGetsThePail() {
		
		_button8.GetComponent<HitButton>().SetCondition(false);
		greenPail.renderer.enabled = false;
		
		tk2dSpriteAnimator subCAnim = chickySubC.GetComponent<tk2dSpriteAnimator>();
		subCAnim.Play("GetPail");
		subCAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {

			_button9.GetComponent<HitButton>().SetCondition(true);
			ReinstateWithCheck();
		};
		
		if(cream.GetComponent<Movement>().IsFacingRight()) {
			creamAnim.Play("LookAtButterPailRight");
		}
		else {
			creamAnim.Play("LookAtButterPailLeft");
		}
		
		cream.GetComponent<tk2dSprite>().FlipX = false;
	}
	
	/// <summary>
	/// The first tap plays the drop clips, moves chickySubC 1 unit lower in z and stops camera
	/// tracking. The second tap resets positions and halt points and destroys chickySubC. It then
	/// starts matching WearPailAndMove1 clips on chickySubB and creamSubB, and both share one event
	/// handler.
	/// </summary>
	void ChickyDropsThePail() {
		
		if(_dropThePailTrigger == false) {

			tk2dSpriteAnimator subCAnim = chickySubC.GetComponent<tk2dSpriteAnimator>();
			AudioController.Play("S5_ChickyShoveBucketOnCream1", 1f, 0f, 0f);
			AudioController.Play("S5_CreamBucketHalfwayIn", 1f, 0f, 0f);
			subCAnim.Play("DropPail");
			creamAnim.Play("DropPail");
			chickySubC.transform.position = new Vector3(chickySubC.transform.position.x, chickySubC.transform.position.y, chickySubC.transform.position.z - 1f);
			_dropThePailTrigger = true;
			Camera.main.GetComponent<CameraTracker>().enabled = false;
		} else {

			movement.SetCanMove(true);
			// Chicky is placed at x 253.0555 and cream at x -8.581939. That is cream's x again
			// when WearPailAndMoveEnd runs and in PlayCross2.
			ForceShiftCharacterPosition(chicky, 253.0555f);
			ForceShiftCharacterPosition(cream, -8.581939f);
			
			tempSnapspot.SetActive(false);
			_button9.GetComponent<HitButton>().SetCondition(false);
			chickyHaltpointLeft.SetActive(false);
			chickyHaltpointRight.SetActive(false);
			creamHaltpoint.SetActive(false);
			
			string spriteName = "WearPailAndMove1";
			chickySubB.renderer.enabled = true;
			chickySubC.SetActive(false);
			Destroy(chickySubC);
			cream.renderer.enabled = false;
			creamSubB.renderer.enabled = true;
			
			tk2dSpriteAnimator chickySpriteAnimator = chickySubB.GetComponent<tk2dSpriteAnimator>();
			tk2dSpriteAnimator creamSpriteAnimator = creamSubB.GetComponent<tk2dSpriteAnimator>();
			chickySpriteAnimator.Play(spriteName);
			creamSpriteAnimator.Play(spriteName);
			
			chickySpriteAnimator.AnimationEventTriggered = WearPailAndMoveFirst;
			creamSpriteAnimator.AnimationEventTriggered = WearPailAndMoveFirst;
		}
	}
	
	/// <summary>
	/// Shared event handler for both pail-walk animators, which tells them apart by comparing the
	/// animator with chickySubB's. Chicky's codes play the fit sounds, move it in z, pan the camera
	/// to leftBucket, and hide leftBucket. They then walk chickySubB 241.5 units over 5.2 seconds.
	/// </summary>
	void WearPailAndMoveFirst(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {
		
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNo);
		if(animator == chickySubB.GetComponent<tk2dSpriteAnimator>()) {
			
			switch(frame.eventInt) {
				
			case 0:
				
				AudioController.Play("S5_ChickyShoveBucketOnCream2", 1f, 0f, 0f);
				AudioController.Play("S5_CreamBucketFit", 1f, 0f, 0f);
				break;
				
			case 1:
				

				chickySubB.transform.position = new Vector3(chickySubB.transform.position.x, chickySubB.transform.position.y, chickySubB.transform.position.z + 2f);
				
				Vector3 camPos = new Vector3(leftBucket.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
				LeanTween.move(Camera.main.gameObject, camPos, 2f).setEase(LeanTweenType.easeOutQuad);
				
				break;
				
			case 2:
				
				AudioController.Play("S5_ChickyWearBucket", 1f, 1.5f, 0f);
				leftBucket.SetActive(false);
				break;
				
			case 3:
				
				animator.AnimationEventTriggered = null;
				chickySubB.transform.position = new Vector3(chickySubB.transform.position.x, chickySubB.transform.position.y, -1f);
				
				// The y target comes from stageData for chicky's current floor level, so the walk
				// ends at floor height. When the walk completes, Part2 starts and the handler
				// becomes WearPailAndMoveSecond.
				LeanTween.move(chickySubB, new Vector3(chickySubB.transform.position.x + 241.5f, stageData.GetYAxisForFloorLevel(chicky.name, stageMaster.GetCurrentScene(), movement.GetFloorLevel()), chickySubB.transform.position.z), 5.2f).setOnComplete(() => {
					
					animator.Play("WearPailAndMove2");
					AudioController.Play("S5_ChickyGaspAtDog", 1f, 0f, 0f);
					animator.AnimationEventTriggered = WearPailAndMoveSecond;
				});
				
				camPos = new Vector3(corgiAnim.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
				LeanTween.move(Camera.main.gameObject, camPos, 3f).setEase(LeanTweenType.easeOutQuad);
				break;
				
			default:
				
				break;
			}
		}
		else {
			
			switch(frame.eventInt) {
				
			case 1:
				
				AudioController.Play("S5_CreamInBucketVocal", 1f, 0f, 0f);
				break;
				
			case 2:
				
				animator.AnimationEventTriggered = null;
				// The first and last points repeat their neighbours because LeanTween's spline
				// uses its end points only as control points. Cream travels through offsets of
				// 40.5, 82.5 and 183.5 units and lands 287 units right at y -243 after 11.8
				// seconds.
				LeanTween.moveSpline(creamSubB, 
				                     new Vector3[] {
					new Vector3(creamSubB.transform.position.x, creamSubB.transform.position.y, creamSubB.transform.position.z),
					new Vector3(creamSubB.transform.position.x, creamSubB.transform.position.y, creamSubB.transform.position.z),
					new Vector3(creamSubB.transform.position.x + 40.5f, creamSubB.transform.position.y + 4.2f, creamSubB.transform.position.z),
					new Vector3(creamSubB.transform.position.x + 82.5f, creamSubB.transform.position.y - 11.35f, creamSubB.transform.position.z),
					new Vector3(creamSubB.transform.position.x + 183.5f, creamSubB.transform.position.y, creamSubB.transform.position.z),
					new Vector3(creamSubB.transform.position.x + 287f, -243, creamSubB.transform.position.z),
					new Vector3(creamSubB.transform.position.x + 287f, -243, creamSubB.transform.position.z)}
				,11.8f).setOnComplete(() => {
					
					animator.Play("WearPailAndMove2");
					animator.AnimationEventTriggered = WearPailAndMoveSecond;
				});
				break;
				
			default:
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Handles the first Part2 event of each animator. chickySubB pauses there until
	/// WearPailAndMoveEnd resumes it. Cream's event stops the snore, flips the bowl, and wakes the
	/// corgi, whose look-around and reverse clips lead into WearPailAndMoveEnd.
	/// </summary>
	void WearPailAndMoveSecond(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {
		
		if(animator == chickySubB.GetComponent<tk2dSpriteAnimator>()) {
			
			animator.Pause();
		} else {
			
			AudioController.Play("S5_CreamFallAndWakeDog", 1f, 0f, 0f);
			AudioController.Stop("S5_DogSnore");
			bowlAnim.Play ("S5_BowlFlipOver");
			corgiAnim.Play("S5_CorgiWakesUp");
			corgiAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				
				AudioController.Play("S5_DogSniffBucketJump", 1f, 0f, 0f);
				corgiAnim.Play("S5_CorgiLookAround1");
				corgiAnim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d) {
					
					corgiAnim.Play("S5_CorgiLookAround1Rev");
					corgiAnim.AnimationCompleted = delegate(tk2dSpriteAnimator e, tk2dSpriteAnimationClip g) {

						WearPailAndMoveEnd();
						corgiAnim.AnimationCompleted = null;
					};
				};
			};
		}
		
		// Cleared for both animators so each reacts to only one Part2 event.
		animator.AnimationEventTriggered = null;
	}
	
	/// <summary>
	/// Starts the repeating corgi glances and fixes cream in place at x -8.581939 with movement
	/// off. Then it resumes chickySubB. When chickySubB's clip completes, the real characters
	/// reappear, the halt points get their pushback setup, and the camera pans back to chicky
	/// before input returns.
	/// </summary>
	void WearPailAndMoveEnd() {
		
		InvokeRepeating("CorgiChecksCreamOut", 1.5f, 2.5f);
		cream.GetComponent<Movement>().enabled = false;
		cream.GetComponent<Movement>().EnableSpecialTrigger();
		cream.transform.position = new Vector3(-8.581939f, cream.transform.position.y + 1f, cream.transform.position.z);
		stageMaster.SetSwitchWithPlayback(false);
		
		FindObjectOfType<LookAtActiveChar>().enabled = false;
		chickySubB.GetComponent<tk2dSpriteAnimator>().Resume();
		chickySubB.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			
			chicky.GetComponent<tk2dSprite>().FlipX = true;
			movement.facingRight = false;
			chicky.renderer.enabled = true;
			rightBucket2.renderer.enabled = true;
			creamAnim.Play("StruggleInPail");
			cream.renderer.enabled = true;
			creamSubB.SetActive(false);
			
			chickyHaltpointRight.SetActive(true);
			chickyHaltpointRight.GetComponent<EventSneakPass>().enabled = false;
			chickyHaltpointRight.GetComponent<EventPushback>().enabled = true;
			chickyHaltpointRight.GetComponent<EventPushback>().PlayBothStory(false);
			chickyHaltpointRight.GetComponent<EventPushback>()._pushbackDistance = 100;
			bluebird.GetComponent<S5Bluebird>().EnableFloor();
			
			// Camera tracking is switched on only after the 0.8 second pan to chicky, so the
			// tracker does not fight the tween.
			LeanTween.moveX(Camera.main.gameObject, chicky.transform.position.x, 0.8f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
				
				Camera.main.GetComponent<CameraTracker>().enabled = true;
				ReinstateWithCheck();
			});
			
			Destroy(chickySubB);
		};
	}
	
	/// <summary>
	/// Called through InvokeRepeating. Until a ball has dropped, each call starts a random corgi
	/// glance. After that, it stops this component's coroutines and cancels its own repetition.
	/// </summary>
	void CorgiChecksCreamOut() {
		
		if(_corgiChaseBall) {
			
			StopAllCoroutines();
			CancelInvoke("CorgiChecksCreamOut");
		}
		else {
			
			StartCoroutine(PlayCorgiRandom());
		}
	}
	
	/// <summary>
	/// Faces chicky right if needed, then shows chickySubD for the first pump clip. The pipe puzzle
	/// opens when that clip completes.
	/// </summary>
	void ChickyPumpsWaterFirst() {

		_pumpWaterTrigger = false;
		tk2dSpriteAnimator subDAnim = chickySubD.GetComponent<tk2dSpriteAnimator>();

		if(movement.IsFacingRight() == false) {

			chickyAnim.Play("TurnLeft");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {

				chicky.renderer.enabled = false;
				chickySubD.renderer.enabled = true;
				chicky.GetComponent<tk2dSprite>().SetSprite("Butter_idle (20f)_19");
				movement.FlipSprite (false);

				subDAnim.Play("PumpWater1");
				subDAnim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d) {
					subDAnim.AnimationCompleted = null;
					StartPipePuzzle();
				};
			};
		} else {
			
			chicky.renderer.enabled = false;
			chickySubD.renderer.enabled = true;

			subDAnim.Play ("PumpWater1");
			subDAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				subDAnim.AnimationCompleted = null;
				StartPipePuzzle();
			};
		}
	}
	
	/// <summary>
	/// Applies the puzzle result. NORMAL_PRESSURE starts the bluebird route, HIGH_PRESSURE bursts
	/// the pipe cap and turns off buttons 7, 8, 9, 11 and 12, and any other value only plays the
	/// no-water sound. Every route then plays the handle and second pump clips.
	/// </summary>
	void ChickyPumpsWaterSecond() {

		tk2dSpriteAnimator subDAnim = chickySubD.GetComponent<tk2dSpriteAnimator>();

		if(puzzleRoute == NORMAL_PRESSURE) {
			
			BluebirdHelpsChicky();
			pumpBasin.GetComponent<tk2dSpriteAnimator>().Play ("S5_PumpWater");

			_button7.GetComponent<HitButton>().SetCondition(false);
			_button8.GetComponent<HitButton>().SetCondition(false);
			_button9.GetComponent<HitButton>().SetCondition(false);
			AudioController.Play("S5P_ChickyFillsWater", 1f, 0f, 0f);
		}
		else if(puzzleRoute == HIGH_PRESSURE) {
			
			PipeCapBursts();
			
			_button7.GetComponent<HitButton>().SetCondition(false);
			_button8.GetComponent<HitButton>().SetCondition(false);
			_button9.GetComponent<HitButton>().SetCondition(false);
			_button11.GetComponent<HitButton>().SetCondition(false);
			_button12.GetComponent<HitButton>().SetCondition(false);

			_button7.SetActive(false);
			_button8.SetActive(false);
			_button9.SetActive(false);
			_button11.SetActive(false);
			_button12.SetActive(false);
			AudioController.Play("S5P_ChickyFillsWater", 1f, 0f, 0f);
		}
		else {

			AudioController.Play("S5P_ChickyFillsNoWater", 1f, 0f, 0f);
		}
		
		pumpHandle.GetComponent<tk2dSpriteAnimator>().Play ("S5_PumpHandle");
		subDAnim.Play ("PumpWater2");

		subDAnim.AnimationCompleted = ChickyPumpsWaterThird;
	}

	/// <summary>
	/// After the third pump clip, chicky's own renderer returns. Only the no-water route restores
	/// input here, because the other two routes call ReinstateWithCheck from their own camera pans.
	/// </summary>
	void ChickyPumpsWaterThird(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {

		animator.Play("PumpWater3");
		animator.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			chicky.renderer.enabled = true;
			chickySubD.renderer.enabled = false;
			
			if(puzzleRoute == NO_WATER) {
				
				ReinstateWithCheck();
			}
			animator.AnimationCompleted = null;
		};
	}
	
	/// <summary>
	/// Records the bluebird ending and turns off the pump and bluebird buttons. The bird's events
	/// pan the camera (1) and drop the ball (2). When the bird's clip completes, it is placed at
	/// the pump and _button13 is enabled.
	/// </summary>
	void BluebirdHelpsChicky() {

		pathTaken = PATH_BLUEBIRD;

		_button7.GetComponent<HitButton> ().SetCondition (false);
		_button11.GetComponent<HitButton> ().SetCondition (false);
		_button12.GetComponent<HitButton> ().SetCondition (false);

		_button7.SetActive(false);
		_button11.SetActive (false);
		_button12.SetActive (false);

		bluebird.transform.position = new Vector3 (bluebird.transform.position.x, bluebird.transform.position.y, -4f);
		tk2dSpriteAnimator bird = bluebird.GetComponent<tk2dSpriteAnimator> ();
		bird.Play ("S5_BirdFlyToDropBall");

		bird.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
			
			tk2dSpriteAnimationFrame frame = bird.CurrentClip.GetFrame(bird.CurrentFrame);

			switch(frame.eventInt) {
				
			case 1:

				float camTimer = 3f;
				Camera.main.GetComponent<CameraTracker>().enabled = false;
				// The camera moves to x 7.992767 over 3 seconds. The second tween waits camTimer
				// plus 1.5 seconds, so it starts at 4.5 seconds and returns to chicky at 6.5
				// seconds.
				LeanTween.moveX (Camera.main.gameObject, 7.992767f, camTimer).setEase (LeanTweenType.easeOutQuad);
				LeanTween.moveX (Camera.main.gameObject, chicky.transform.position.x, 2f).setDelay (camTimer + 1.5f).setEase (LeanTweenType.easeOutQuad).setOnComplete (() => {

					ReinstateWithCheck();
					Camera.main.GetComponent<CameraTracker>().enabled = true;
				});

				break;
				
			case 2:
				
				ball.renderer.enabled = true;
				ball.GetComponent<tk2dSpriteAnimator> ().Play ("S5_BallDroppedByBird");

				// The ball clip's first event sends the corgi running, and the ball is deactivated
				// when its clip completes.
				ball.GetComponent<tk2dSpriteAnimator> ().AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int h) {

					CorgiRunsAway();
					ball.GetComponent<tk2dSpriteAnimator> ().AnimationEventTriggered = null;
				};
				
				ball.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted = delegate(tk2dSpriteAnimator i, tk2dSpriteAnimationClip j) {
					
					ball.SetActive(false);
				};
				
				tableAnim.transform.GetComponent<tk2dSprite>().SetSprite("Table_Table_PipeCapFallDown_0");
				bird.AnimationEventTriggered = null;
				break;
				
			case 3:
				
				_corgiChaseBall = true;
				break;
				
			default:
				
				break;
			}
		};
		
		bird.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			
			PositionBluebirdAtPump();
			bird.AnimationCompleted = null;
			bird.AnimationEventTriggered = null;
			_button13.GetComponent<HitButton> ().SetCondition (true);
		};
	}

	/// <summary>
	/// Records the rain ending. The cap's first event starts the rain and the cap fall. The falling
	/// cap's events shake the table (1) and the shelf (2). The shelf's first event drops the ball,
	/// which moves the camera and the corgi, while the bluebird dodges and returns to the pump.
	/// </summary>
	void PipeCapBursts() {
		
		pathTaken = PATH_RAIN;
		tk2dSpriteAnimator pumpCapAnim = pumpCap.GetComponent<tk2dSpriteAnimator>();
			
		pumpCapAnim.Play ("S5_PumpCapBurst");
		pumpCapAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
			AudioController.Play("S5P_DrizzleWithMaxRedMeter", 1f, 0f, 0f);
			stageMaster.GetComponent<Rain>().CallRain();
			
			pumpBasin.GetComponent<tk2dSpriteAnimator>().Play("S5_PumpWater");

			tk2dSpriteAnimator pumpCapSubAnim = pumpCapSub.GetComponent<tk2dSpriteAnimator>();
			pumpCapSubAnim.Play("S5_TPipeCapFall");
			
			pumpCapSubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int g) {
				
				tk2dSpriteAnimationFrame frame = pumpCapSubAnim.CurrentClip.GetFrame(pumpCapSubAnim.CurrentFrame);
				
				switch(frame.eventInt) {
					
				case 1:

					tableAnim.Play("S5_TTablePipeCapFall");
					break;
					
				case 2:
					
					shelfAnim.Play("S5_TShelfPipeCapFall");
					shelfAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator h, tk2dSpriteAnimationClip i, int j) {
					
						_corgiChaseBall = true;
						ball.renderer.enabled = true;
						tk2dSpriteAnimator ballAnim = ball.GetComponent<tk2dSpriteAnimator>();
						ballAnim.Play("S5_BallDroppedByItself");

						ballAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator k, tk2dSpriteAnimationClip l, int m) {
							
							tk2dSpriteAnimationFrame z = ballAnim.CurrentClip.GetFrame(ballAnim.CurrentFrame);
							switch(z.eventInt) {
								
							case 1:
								
								Camera.main.GetComponent<CameraTracker>().enabled = false;
								// The camera reaches x 94 in 1 second, holds for 2.5 seconds and
								// returns to chicky in 0.8 seconds. Only then are input and
								// _button13 restored.
								LeanTween.moveX (Camera.main.gameObject, 94f, 1f).setEase (LeanTweenType.easeOutQuad).setOnComplete (() => {
									
									LeanTween.moveX (Camera.main.gameObject, chicky.transform.position.x, 0.8f).setDelay (2.5f).setEase (LeanTweenType.easeOutQuad).setOnComplete (() => {
										
										ReinstateWithCheck();
										Camera.main.GetComponent<CameraTracker>().enabled = true;
										_button13.GetComponent<HitButton> ().SetCondition (true);
										ball.SetActive(false);
									});
								});
								
								break;
								
							case 2:
								
								CorgiRunsAway();
								ballAnim.AnimationEventTriggered = null;
								break;
								
							default:
								
								break;
							}
						};

						bluebird.transform.position = new Vector3 (bluebird.transform.position.x, bluebird.transform.position.y, -4f);
						bluebird.GetComponent<tk2dSpriteAnimator> ().Play ("S5_BirdAvoidBall");
						bluebird.GetComponent<tk2dSpriteAnimator> ().AnimationCompleted = delegate(tk2dSpriteAnimator r, tk2dSpriteAnimationClip s) {
							
							PositionBluebirdAtPump ();
						};
						
						shelfAnim.AnimationEventTriggered = null;
					};
					
					pumpCapSubAnim.AnimationEventTriggered = null;
					break;
					
				default:
					
					break;
				}
			};
			
			pumpCapAnim.AnimationEventTriggered = null;
		};
	}

	/// <summary>
	/// On the chase clip's first event, the corgi moves to x -1000 and 25 units lower over 4
	/// seconds, then is deactivated. The right halt point is switched off at the same event.
	/// </summary>
	void CorgiRunsAway() {

		corgiAnim.Play("S5_CorgiChaseBall");
		corgiAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int g) {
			
			AudioController.Play("S5_DogChaseBall", 1f, 0f, 0f);
			LeanTween.move(corgiAnim.gameObject, new Vector3(-1000, corgiAnim.transform.position.y - 25f, corgiAnim.transform.position.z), 4f).setOnComplete(() => {
				
				corgiAnim.gameObject.SetActive(false);
			});
			chickyHaltpointRight.SetActive(false);
			corgiAnim.AnimationEventTriggered = null;
		};
	}
	
	/// <summary>
	/// Faces chicky left if needed, then plays the help clips for both characters. Chicky's event 2
	/// disables movement, hides the level 1 floor buttons, starts the eagle shadow, and walks
	/// chicky 231.7 units over 4.6 seconds into the eagle sequence.
	/// </summary>
	void ChickyHelpsCreamUp() {
		
		_helpCreamTrigger = false;
		if(movement.IsFacingRight()) {
			
			chickyAnim.Play("TurnLeft");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {

				movement.FlipSprite(true);
				movement.facingRight = false;
				chickyAnim.AnimationCompleted = null;
				
				chickyAnim.Play("HelpCreamUp");
				creamAnim.Play("BeingHelpedUp");
			};
		}
		else {

			chickyAnim.Play("HelpCreamUp");
			creamAnim.Play("BeingHelpedUp");
		}
			
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {

			tk2dSpriteAnimationFrame frame = chickyAnim.CurrentClip.GetFrame(chickyAnim.CurrentFrame);
				
			switch(frame.eventInt) {
					
			case 1:
					
				AudioController.Play("S5_ChickyTriesToFreeCream", 1f, 0f, 0f);
				break;
					
			case 2:

				movement.enabled = false;

				HideFloorButtonsOnLevel(1);

				EagleShadowFliesBy();
				LeanTween.moveX(chicky, chicky.transform.position.x + 231.7f, 4.6f).setOnComplete(() => {                                                     

					ChickyAndCreamGetsTakenByEagle();
				});
					
				chickyAnim.AnimationEventTriggered = null;
				break;
					
			default:
					
				break; 
					
			}
		};
		
		creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
				
				// On cream's first event, cream moves 225.85 units right over 5.372 seconds and
				// stops its animation on arrival.
				LeanTween.moveX(cream, cream.transform.position.x + 225.85f, 5.372f).setOnComplete(() => {

					creamAnim.Stop();
				});
				
				creamAnim.AnimationEventTriggered = null;
		};
	}

	/// <summary>
	/// The background music volume drops to 0 when the eagle sound starts. One second later the
	/// shadow crosses to x -1300 in 0.8 seconds. Both bluebird objects then fly to -1300, -26 on
	/// their first events and deactivate when their clips complete.
	/// </summary>
	void EagleShadowFliesBy() {

		settings.ReduceBGMVolume(0f);
		AudioController.Play("S5_EagleAppears", 1f, 1f, 0f);
		LeanTween.moveX(eagleShadow, -1300f, 0.8f).setDelay(1f).setOnComplete(() => {
			
			bluebirdOnHay.GetComponent<tk2dSpriteAnimator>().Play("S5_BirdFlyAwayShortVer");
			bluebirdOnHay.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
				LeanTween.move(bluebirdOnHay, new Vector3(-1300f, -26f, bluebirdOnHay.transform.position.z), 1f);
				bluebirdOnHay.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
			};
			
			bluebirdOnHay.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				bluebirdOnHay.SetActive(false);
			};
			
			bluebird.GetComponent<tk2dSpriteAnimator>().Play("S5_BirdFlyAway");
			bluebird.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
				LeanTween.move(bluebird, new Vector3(-1300f, -26f, bluebirdOnHay.transform.position.z), 1f);
				bluebird.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
			};
			
			bluebird.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				bluebird.SetActive(false);
			};
		});
	}
	
	/// <summary>
	/// Chicky's event 0 brings the eagle to 202.45, 175.96 and starts the cutscene. Event 1 pauses
	/// chicky until CutsceneUpdate resumes it. Event 2 stops camera tracking and lifts chicky.
	/// </summary>
	void ChickyAndCreamGetsTakenByEagle() {
		
		chickyAnim.Play("GetTakenByEagle");
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
				
				tk2dSpriteAnimationFrame frame = chickyAnim.CurrentClip.GetFrame(chickyAnim.CurrentFrame);
				
				switch(frame.eventInt) {
					
				case 0:
						
					AudioController.Play("S5_EagleAppears2", 1f, 0f, 0f);
					LeanTween.move(eagle, new Vector3(202.45f, 175.96f, 0f), 0.8f).setEase(LeanTweenType.easeOutQuart).setOnComplete(() => {
							
						eagleCutscene.play();
						// The trigger sits three frames before the sequence's end frame, so the
						// swoop starts just before the cutscene stops and destroys itself.
						eagleCutscene.addTrigger(CutsceneUpdate, eagleCutscene.currentSequence.endFrame - 3);
						eagleCutscene.on_stop_play += DeleteThisCutscene;
					});
					break;
					
				case 1:
						
					chickyAnim.Pause();
					break;
					
				case 2:

					Camera.main.GetComponent<CameraTracker>().enabled = false;
					LeanTween.move(chicky, new Vector3(189.4539f, 320.5463f, chicky.transform.position.z), 0.4f);
					chickyAnim.AnimationEventTriggered = null;
					break;
					
				default:
					
					break; 
				}
		};
	}
	
	/// <summary>
	/// Called from the cutscene trigger. It resumes chicky, sends cream up on its first event, and
	/// plays the eagle swoop with its dust. When the eagle clip completes, Ending runs.
	/// </summary>
	void CutsceneUpdate(GAFMovieClip _Clip) {

		AudioController.Play("S5_EagleAppears3", 1f, 0f, 0f);
		chickyAnim.Resume ();

		creamAnim.Play ("GetTakenByEagle");
		creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
			LeanTween.move(cream, new Vector3(103.3079f, 355.0372f, cream.transform.position.z), 0.4f);
			creamAnim.AnimationEventTriggered = null;
		};

		eagle.GetComponent<tk2dSpriteAnimator>().Play ("S5_EagleSwoopIn");
		eagleDust.GetComponent<tk2dSpriteAnimator> ().Play ("S5_EagleSwoopInDust");
		eagle.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			
			Ending();
		};
	}

	/// <summary>
	/// Unsubscribes first so the handler is not left on the stop event of a destroyed clip.
	/// </summary>
	void DeleteThisCutscene(GAFMovieClip _Clip) {
		
		_Clip.on_stop_play -= DeleteThisCutscene;
		Destroy(_Clip.gameObject);
	}
	
	/// <summary>
	/// Inherited bubble helpers act on the storyBubble and emoticonBubble fields. Those fields are
	/// pointed at the bluebird's own bubbles here and restored only in the final callback, which
	/// also allows pumping and enables _button12.
	/// </summary>
	void BluebirdWantsWater() {

		GameObject tempStoryBubble = storyBubble;
		GameObject tempEmoticonBubble = emoticonBubble;

		storyBubble = bluebird.transform.FindChild("StoryBubble").gameObject;
		emoticonBubble = bluebird.transform.FindChild("EmoticonBubble").gameObject;

		ShowStoryBubbleUntouchBGM(0.5f);
		storyBubble.transform.FindChild("Story").GetComponent<tk2dSpriteAnimator>().Play("SS5_BallPlan");
		storyBubble.transform.FindChild("Story").GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			
			storyBubble.transform.FindChild("Story").GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
			LeanTween.scale(storyBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(0.5f).setOnComplete(() => {
				
				ShowEmoticonBubble(0.5f);
				Transform bblBubbleTransform = emoticonBubble.transform;
				GameObject bluebirdEmoticon = bblBubbleTransform.FindChild("Emoticon").gameObject;
				tk2dSpriteAnimator bluebirdEmoticonAnim = bluebirdEmoticon.GetComponent<tk2dSpriteAnimator>();
				// Places the emoticon at local y 15 inside the bluebird's bubble.
				bluebirdEmoticon.transform.localPosition = new Vector3(bluebirdEmoticon.transform.localPosition.x, 15f, bluebirdEmoticon.transform.localPosition.z);
				bluebirdEmoticonAnim.Play("E_Water");
				bluebirdEmoticonAnim.AnimationCompleted = delegate(tk2dSpriteAnimator h, tk2dSpriteAnimationClip i) {
					
					bluebirdEmoticonAnim.AnimationCompleted = null;
					LeanTween.scale(emoticonBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(0.5f).setOnComplete(() => {
						
						ReinstateWithCheck();
						_canNowPump = true;
						_button12.GetComponent<HitButton> ().SetCondition (true);
						storyBubble = tempStoryBubble;
						emoticonBubble = tempEmoticonBubble;
					});
				};
			});
		};
	}
	
	/// <summary>
	/// Failed jump used by buttons 3 and 12 and by _button6 when the characters are apart. Input
	/// returns when the clip completes.
	/// </summary>
	void TryToReachUp() {
		
		chickyAnim.Play("TryToJump");
		AudioController.Play("S5_ChickyTryToJump", 1f, 1f, 0f);
		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			
			ReinstateWithCheck();
			chickyAnim.AnimationCompleted = null;
		};
	}
	
	/// <summary>
	/// The LookAtCamera clip plays only with the normal movement library. The question emoticon and
	/// sound play with either library.
	/// </summary>
	void LookAtTheCamera() {
		
		if(chicky.GetComponent<Movement>().GetLibrary() == Movement.NORMAL_LIBRARY) {
			
			chickyAnim.Play("LookAtCamera");
		}

		AudioController.Play("S5C_QuestionMark", 1f, 0f, 0f);
		ShowEmoticonBubble(0f);
		emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().Play("E_Question");
		emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			LeanTween.scale(emoticonBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(0.5f).setOnComplete(() => {
				
				if(stageMaster.GetSwitchWithPlayback()) {
					ReinstateWithCheck();
				} else {
					ReinstateWithCheck();
				}
			});
		};

	}
	
	/// <summary>
	/// The look-up clips play only with the normal library. The Cream emoticon shrinks away over
	/// 0.2 seconds before input returns.
	/// </summary>
	void ThinkOfSister() {

		AudioController.Play("S5_ChickyCough", 1f, 0f, 0f);
		Movement chickyMvmnt = chicky.GetComponent<Movement>();
		if(chickyMvmnt.GetLibrary() == Movement.NORMAL_LIBRARY) {

			chickyAnim.Play("LookUp");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				chickyAnim.Play("LookUpBlink");
				chickyAnim.AnimationCompleted = null;
			};
		}

		ShowEmoticonBubble(0.5f);
		emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().Play("E_Cream");
		emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			LeanTween.scale(emoticonBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => {
				
				ReinstateWithCheck();
			});
			
			if(chickyMvmnt.GetLibrary() == Movement.NORMAL_LIBRARY) {
				chickyAnim.Play ("LookDown");
			}
		};
	}
	
	/// <summary>
	/// Does nothing while a look-around clip or its reverse is still playing, so a repeat call
	/// cannot cut a glance short.
	/// </summary>
	IEnumerator PlayCorgiRandom() {
		
		bool isPlaying = 
		
		corgiAnim.IsPlaying("S5_CorgiLookAround1") || corgiAnim.IsPlaying("S5_CorgiLookAround2") || corgiAnim.IsPlaying("S5_CorgiLookAround1Rev") || corgiAnim.IsPlaying("S5_CorgiLookAround2Rev");
		
		if(isPlaying) {
			
			yield break;
		}
		
		// Range with integer bounds excludes the upper bound, so decider is 1 to 9. Values 1 to 5
		// play the first glance and 6 to 9 the second.
		int decider = UnityEngine.Random.Range(1, 10);
		
		switch(decider) {
			
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
			
			corgiAnim.Play("S5_CorgiLookAround1");
			corgiAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				
				corgiAnim.Play("S5_CorgiLookAround1Rev");
				corgiAnim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d) {
					
					corgiAnim.AnimationCompleted = null;
				};
			};
			break;
			
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:

			corgiAnim.Play("S5_CorgiLookAround2");
			corgiAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				
				corgiAnim.Play("S5_CorgiLookAround2Rev");
				corgiAnim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d) {
					
					corgiAnim.AnimationCompleted = null;
				};
			};
			break;
		}
	}

	void PositionBluebirdAtPump() {
		
		// Fixed spot by the pump, at z -4.
		bluebird.transform.position = new Vector3(418.7441f, -696.1202f, -4f);
		bluebird.GetComponent<tk2dSpriteAnimator>().Play("S5_BirdIdle");
	}
	
	/// <summary>
	/// Writes the flag for the route taken and unlocks the next chapter. For example, a bluebird
	/// finish sets Chapter3_Ending1. A later rain finish then finds both flags at 1, awards the
	/// achievement and waits 3 seconds instead of 1 before loading the main menu.
	/// </summary>
	void Ending() {
		
		if(pathTaken == PATH_BLUEBIRD) {
			
			PlayerPrefs.SetInt("Chapter3_Ending1", 1);
		}
		else if(pathTaken == PATH_RAIN) {
			
			PlayerPrefs.SetInt("Chapter3_Ending2", 1);
		}
		
		PlayerPrefs.SetString("Chapter4", "Unlocked");
		PlayerPrefs.Save();

		if (PlayerPrefs.GetInt ("Chapter3_Ending1", 0) == 1 && PlayerPrefs.GetInt ("Chapter3_Ending2", 0) == 1) {
			
			settings.RewardAchievement("ACH3_03");

			LeanTween.delayedCall(3f, delegate() {
				Instantiate(Resources.Load("Prefabs/TemporaryTransitionHelper"));
				LoadLevel("MainMenu");
			});
		}
		else {
			
			LeanTween.delayedCall(1f, delegate() {
				Instantiate(Resources.Load("Prefabs/TemporaryTransitionHelper"));
				LoadLevel("MainMenu");
			});
		}
	}

	/// <summary>
	/// Coroutine that only waits the given number of seconds.
	/// </summary>
	IEnumerator Hold(float seconds) {
		yield return new WaitForSeconds (seconds);
	}
	
	/// <summary>
	/// Only the first call enables _button1 and _button2, and later calls change nothing.
	/// </summary>
	public void AttemptedToCross() {
		
		if(!_hasTriedToCross) {
			
			_button1.GetComponent<HitButton>().SetCondition(true);
			_button2.GetComponent<HitButton>().SetCondition(true);
			_hasTriedToCross = true;
		}
	}

	/// <summary>
	/// Public wrappers so other components can trigger these protected steps of the scene.
	/// </summary>
	public void RequestMovePlayerTo(float x) {
		
		MovePlayerTo(x);
	}
	
	public void RequestTakeOffTheBucket() {
		
		TakeOffTheBucket();
	}
	
	public void OffLeftHaltPoint() {
		
		chickyHaltpointLeft.SetActive(false);
	}

	/// <summary>
	/// Drops the scene's object references and detaches the prologue event handlers.
	/// </summary>
	void OnDestroy() {
		
		prologueChicky = null;
		prologueCream = null;
		chickySubA = null;
		chickySubB = null;
		chickySubC = null;
		chickySubD = null;
		creamSub = null;
		creamSubB = null;
		bluebird = null;
		bluebirdOnHay = null;
		ball = null;
		eagle = null;
		eagleShadow = null;
		leftBucket = null;
		rightBucket = null;
		rightBucket2 = null;
		greenPail = null;
		pumpBasin = null;
		pumpCap = null;
		pumpCapSub = null;
		pumpHandle = null;
		chickyHaltpointLeft = null;
		chickyHaltpointRight = null;
		creamHaltpoint = null;
		corgiAnim = null;
		zzz = null;
		tableAnim = null;
		plugAnim = null;
		shelfAnim = null;
		bowlAnim = null;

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

		chickyPSubAnim.AnimationEventTriggered = null;
		chickyPSubAnim = null;
		creamPSubAnim.AnimationEventTriggered = null;
		creamPSubAnim = null;
	}
}
