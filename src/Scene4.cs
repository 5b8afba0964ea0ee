/*
 * Runs one scene as a chain of scripted steps. Start loads the Puzzle2 level additively and
 * collects the objects tagged ToBeChanged, then plays the opening after one second. Button taps
 * come in through Tap, which blocks input and routes by button name to a step. Steps that must
 * wait for a character to stop walking set a flag, and LateUpdate polls that flag every frame.
 * Most steps chain tk2d animation callbacks, LeanTween fades and GAF cutscene frame triggers, and
 * each callback clears itself once it has run. The scene ends only in AttemptExit: after the fence
 * push has begun and both sisters stand together, it stores a Chapter3 unlock in PlayerPrefs and
 * loads MainMenu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Fields such as player, chicky, cream, shader, blocker, stageMaster and the button arrays are not
/// declared here, so they come from InteractionBase, along with the reinstate and show/hide
/// helpers.
/// </summary>
public class Scene4 : InteractionBase {

	//copies of object
	public GameObject environmentContainer;
	public GameObject animationsContainer;
	public GAFMovieClip kickHouseCutscene;
	public GAFMovieClip fencePostCutscene;
	public GameObject antsPuzzle;
	public GameObject antsNest;
	
	/// <summary>
	/// Counts taps on 1F_EM1. Each tap raises it first, and the values 1 to 4 pick the squeeze
	/// stage in CreamTriesToSqueezeThrough. A higher count matches no case, so nothing plays.
	/// </summary>
	public int _callCreamCount = 0;
	/// <summary>
	/// Picks the next fence push: 0, 1 and 2 call TeamworkPushOne, Two and Three. Any value from 3
	/// on only logs a warning.
	/// </summary>
	public int _fencePushCount = 0;
	/// <summary>
	/// The turn-left, rock and puddle flags are each set by a tap. They are cleared by the step
	/// that LateUpdate calls once the walker has stopped, so each step runs once per tap.
	/// </summary>
	public bool _turnLeftTrigger = false;
	public bool _pushRockTrigger = false;
	public bool _puddleTrigger = false;
	public bool _teamworkTrigger = false;
	/// <summary>
	/// LateUpdate never polls this flag. Once it is set, 1F_EM5 advances the pushes instead of
	/// starting the pairing, and Exit stops testing the puddle and tries to leave.
	/// </summary>
	public bool _pushFenceTrigger = false;
	public bool _antsTrigger = false;
	
	private GameObject fencepost;
	/// <summary>
	/// Found once in Start. Many steps search it by name, so an object renamed or untagged in the
	/// scene is silently skipped.
	/// </summary>
	private GameObject[] changeList;
	/// <summary>
	/// Counts the sisters that have finished turning left. TeamworkMoveToPosition only goes on once
	/// it reaches 2.
	/// </summary>
	private int _teamworkFlag = 0;
	private EventWorm wormEvent;
	
	//INITIALIZATION

	void Start()
	{
		// Puzzle2 is loaded into this scene so that StartAntsPuzzle can later find its
		// PuzzleContainer by tag.
		Application.LoadLevelAdditive("Puzzle2");
		wormEvent = FindObjectOfType(typeof(EventWorm)) as EventWorm;
		// Unity returns only active objects here, so an object tagged later, or inactive at this
		// moment, never enters changeList.
		changeList = GameObject.FindGameObjectsWithTag("ToBeChanged");
		
		//Find all specific game objects to be changed
		foreach (GameObject target in changeList)
		{
			if(target.name.Equals("HouseCrack"))
			{
				houseCrack = target.GetComponent<tk2dSpriteAnimator>();	
			}
			else if(target.name.Equals("FencePost"))
			{
				fencepost = target;
			}
			else if(target.name.Equals(SHADER))
			{
				shader = target;
			}
		}
		
		// Bilinear filtering is set before the opening coroutine starts.
		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
		
		StartCoroutine(Begin());
	}
	
	//BEGIN
	private IEnumerator Begin()
	{
		// Music and the opening wait one second after Start.
		yield return new WaitForSeconds(1f);
		// A missing chickyAnim is only logged. ExitTheHouse still runs and uses it.
		if(chickyAnim == null)
		{
			CustomLogger.Log("CHICKYANIMNULL");
			
		}
		AudioController.PlayMusic("SA_Background");
		AudioController.Play("S4_Ambience", 1f, 0f, 0f);
		ExitTheHouse();
	}
	
	//UPDATE FOR TRIGGERS
	void LateUpdate()
	{
		// Turn, rock and puddle are chained with else-if, so at most one of them runs per frame,
		// in that order. Teamwork and ants are checked on their own.
		if(_turnLeftTrigger)
		{
			if(!player.GetComponent<Movement>().IsWalking())
			{
				TurnLeft();
			}
		}
		else if(_pushRockTrigger)
		{
			if(!player.GetComponent<Movement>().IsWalking())
			{
				ChickyPushesTheRock();
			}
		}
		else if(_puddleTrigger)
		{
			if(!player.GetComponent<Movement>().IsWalking())
			{
				TestTheWater();
			}
		}
		if(_teamworkTrigger)
		{
			// Waits on both sisters rather than the selected player, because both were sent to x
			// 375 in Tap.
			if(!chicky.GetComponent<Movement>().IsWalking() && !cream.GetComponent<Movement>().IsWalking())
			{
				SuggestTeamworkToSister();
			}
		}
		if(_antsTrigger)
		{
			if(!player.GetComponent<Movement>().IsWalking())
			{
				ChickyFindsAnts();
			}
		}
	}
	
	//HANDLER FOR ALL THE RUNTIME BUTTONS
	public override void Tap(GameObject source)
	{ 
		// Every tap starts by blocking input and hiding the UI and the current floor's buttons.
		// Each step gives control back later, through blocker.Unblock or the base reinstate calls
		// in its final callback.
		blocker.BlockAllInput();
		UI_Handler.SetVisible(false);
		HideFloorButtonsOnLevel(movement.GetFloorLevel());
		
		if(source.name.Equals("1F_EM1"))
		{
			CreamTriesToSqueezeThrough();
		}
		else if(source.name.Equals("1F_EM2"))
		{
			PreCallTheChicksOver();
		}
		else if(source.name.Equals("1F_EM3"))
		{
			ChickyMovesToTheRock();
		}
		else if(source.name.Equals("1F_EM4"))
		{
			CreamEatsTheWorm();
		}
		else if(source.name.Equals("1F_EM5"))
		{
			// The first 1F_EM5 tap pairs the sisters. Every later tap advances the push through
			// _fencePushCount.
			if(!_pushFenceTrigger)
			{
				// Asks for the sisters together with 70 here, while AttemptExit asks with 30.
				if(BothAreTogether(70f))
				{
					// Turns on the unselected sister's Movement so both can walk to x 375.
					// TeamworkMoveToPosition turns it off again before the push.
					GameObject.FindGameObjectWithTag("InactivePlayer").GetComponent<Movement>().enabled = true;
					MoveCharacterTo(cream, 375f);
					MoveCharacterTo(chicky, 375f);
					HideButton("1F_EM6", firstFloorButtons);
					// The teamwork flag fires from LateUpdate once neither sister is walking.
					_teamworkTrigger = true;
					_pushFenceTrigger = true;
				}
				else
				{
					movement.StopInPlace();
					ThinkOfSister();
				}
			}
			else
			{
				// Example: the taps after the pairing see counts 0, 1 and 2 and run pushes one,
				// two and three. The tap after that only logs.
				switch(_fencePushCount)
				{
				case 0:
					TeamworkPushOne();
					_fencePushCount++;
					break;
				case 1:
					TeamworkPushTwo();
					_fencePushCount++;
					break;
				case 2:
					TeamworkPushThree();
					_fencePushCount++;
					break;
				default:
					CustomLogger.Log("[Scene4.cs] Warning: FencePushCount value not within accepted boundary.");
					break;
				}
			}
		}
		else if(source.name.Equals("1F_EM6"))
		{
			ChickyFindsAnts();
		}
		else if(source.name.Equals("1F_EM7"))
		{
			// The player walks to x 395 first. ChickyFindsAnts runs when LateUpdate sees them
			// stop.
			MovePlayerTo(395f);
			_antsTrigger = true;
		}
		else if(source.name.Equals("Exit"))
		{
			AttemptExit();
		}
	}
	
	//*******************************************//
	//					PUZZLE					 // 
	//*******************************************//
	
	private void StartAntsPuzzle()
	{
		ActivatePuzzle();
		// Replaces the serialized reference with the container from the additively loaded Puzzle2.
		antsPuzzle = GameObject.FindGameObjectWithTag("PuzzleContainer");

		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToPuzzleCamera();
		
		//Fade in to Puzzle scene
		LeanTween.value(shader, ShadeFader, 0f, 0.5f, 0.5f).onComplete = () =>
		{
			antsPuzzle.GetComponentInChildren<Puzzle2>().Begin();
		};
		// Cream stays put while the puzzle is up. SetAntsPuzzleOutcome lets her move again on
		// success.
		cream.GetComponent<Movement>().SetCanMove(false);
	}
	
	//Result of Puzzle game
	public void SetAntsPuzzleOutcome(bool success)
	{
		DeactivatePuzzle();
		if (success)
		{
			PostAntsPuzzle();
			HideButton("1F_EM7", firstFloorButtons);
			cream.GetComponent<Movement>().enabled = true;
			cream.GetComponent<Movement>().SetCanMove(true);
		}
		else
		{
			//Fade out of Puzzle scene
			LeanTween.value(shader, ShadeFader, 0.5f, 0f, 0.5f).onComplete = () => 
			{
				creamAnim.Play("FailPuzzle2");
				creamAnim.AnimationCompleted = delegate 
				{
					_reinstateWithHandler = true;
					ReinstateWithCheck();
					Camera.main.GetComponent<CameraTracker>().enabled = true;
					// Cleared inside the callback so the next clip Cream plays does not rerun this
					// cleanup.
					creamAnim.AnimationCompleted = null;
					cream.GetComponent<Movement>().SetSpecialTrigger(0);
				};
			};
		}
	}
	
	private void PostAntsPuzzle()
	{
		// If more than one object is named HappyRay, the last one in changeList is used.
		GameObject lightObject = null;
		foreach (GameObject target in changeList)
		{
			if(target.name.Equals("HappyRay"))
			{
				lightObject = target;
			}
		}
		//Fade in and change places
		LeanTween.value(shader, ShadeFader, 0.5f, 1f, 0.5f).onComplete = () =>
		{
			RequestSetToSceneCamera();
			
			// Changes the selected character only when Chicky holds it, so Cream is the active one
			// after the puzzle.
			if(player == chicky)
			{
				UI_Handler.SwitchPlayerWithoutPlayback();
			}
			
			//Set the animation facing after the puzzle
			cream.transform.position = new Vector3(340f, cream.transform.position.y, cream.transform.position.z);
			chicky.transform.position = new Vector3(275f, chicky.transform.position.y, chicky.transform.position.z);
			
			//Jump camera to Cream
			GameObject cameraObject = FindObjectOfType<CameraTracker>().gameObject;
			cameraObject.transform.position = new Vector3(340f, cameraObject.transform.position.y, cameraObject.transform.position.z);
			cameraObject.GetComponent<CameraTracker>().enabled = true;
			cream.GetComponent<Movement>().DisableSpecialTrigger();
			
			//Set camera to not transition back to player once selection is switched
			stageMaster.SetSwitchWithPlayback(true);
			
			chickyAnim.Play("Idle");
			creamAnim.Play("Idle");
			
			chicky.GetComponent<Movement>().StopInPlace();
			cream.GetComponent<Movement>().StopInPlace();
			
			lightObject.GetComponent<tk2dSpriteAnimator>().Play();
			LeanTween.scale(lightObject, Vector3.one, 0.5f);
			
			// Removes the puzzle container at once, inside the fade callback, before
			// ClearPuzzleAssets runs as a coroutine.
			DestroyImmediate(antsPuzzle);
			StartCoroutine(ClearPuzzleAssets());
		};
	
		//Fade out and allow reinstate
		LeanTween.value(shader, ShadeFader, 1f, 0f, 0.5f).setDelay(3f).onComplete = () => 
		{
			ShowEmoticonBubble(0.5f);
			AudioController.Play("S4_CreamGotWorm", settings.GetSFXMaxVolume(), 0f, 4f);
			emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().Play("E_EnergyFull");
			emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().AnimationCompleted = delegate
				(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender)
			{
				// Puts Chicky back on z 0. ChickyFindsAnts had moved her to 2 when Chicky found
				// the ants.
				chicky.transform.position = new Vector3(chicky.transform.position.x, chicky.transform.position.y, 0f);
				LeanTween.scale(lightObject, Vector3.zero, 0.3f).onComplete = () =>
				{
					lightObject.GetComponent<tk2dSpriteAnimator>().Stop();
					FindObjectOfType<LookAtActiveChar>().enabled = true;
				};
				HideEmoticonBubble(0.5f, true);
			};
		};
	}
	
	//Tell the PuzzleCamera to go back to following the Main Camera mode
	public void RequestSetToSceneCamera()
	{
		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToSceneCamera();
	}
	
	//*******************************************//
	//	SCENE SPECIFIC INTERACTION METHODS		 //
	//*******************************************//
	public void ShiftMajorContainers(float zAxis)
	{
		Transform animContainerTransform = animationsContainer.transform;
		Transform environmentContainerTransform = environmentContainer.transform;
		
		animContainerTransform.position = new Vector3(animContainerTransform.position.x, 
													  animContainerTransform.position.y, 
													  zAxis);
		
		environmentContainerTransform.position = new Vector3(environmentContainerTransform.position.x, 
															 environmentContainerTransform.position.y, 
															 zAxis);
	}
	
	//Pre-puzzle methods
	private void ExitTheHouse()
	{
		// Marks frame 32 of the current clip as an event frame, so the wood cover moves to z 0.5
		// partway through Chicky's walk out. The event handler clears itself, so it fires once.
		chickyAnim.Play("ExitHouse");
		AudioController.Play("ChickyWalk", 1f, 0f, 0f);
		tk2dSpriteAnimationFrame frame = chickyAnim.CurrentClip.GetFrame(32);
		frame.triggerEvent = true;
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator animatorSender, 
													  tk2dSpriteAnimationClip clipSender, int index)
		{
			foreach(GameObject target in changeList)
			{
				if(target.name.Equals("HouseWoodCover"))
				{
					target.transform.position = new Vector3(target.transform.position.x,
															target.transform.position.y, 0.5f);
				}
			}
			chickyAnim.AnimationEventTriggered = null;
		};
		// When the walk ends, the CreamSubstitute sprite plays Peek, and CreamSqueeze takes over
		// when Peek finishes.
		chickyAnim.AnimationCompleted = delegate
				(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender)
		{
			foreach (GameObject target in animations)
			{
				if(target.name.Equals("CreamSubstitute"))
				{
					creamSub = target.GetComponent<tk2dSpriteAnimator>();
					creamSub.Play("Peek");
					creamSub.AnimationCompleted = CreamSqueeze;
				}
			}
			AudioController.Stop("ChickyWalk", 0.5f);
			chickyAnim.AnimationCompleted = null;
		};
	}
	
	/// <summary>
	/// Plays Stuck, then StuckIdle, then Squeeze, then hands over to CreamBlink. Each completion
	/// handler replaces itself with the next one, so every clip moves the chain on exactly one
	/// step.
	/// </summary>
	private void CreamSqueeze(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		creamSub.AnimationCompleted = null;
		AudioController.Play("S4_CreamCannotSqueezeThrough", 1f, 0f, 0f);
		creamSub.Play("Stuck");
		creamSub.AnimationCompleted = delegate
		{
			creamSub.Play("StuckIdle");
			creamSub.AnimationCompleted = delegate
			{
				creamSub.Play("Squeeze");
				AudioController.Play("S4_CreamSqueeze", 1f, 0f, 0f);
				creamSub.AnimationCompleted = CreamBlink;
			};
		};
	}
	
	//Lead the player to the ShowFloorButtions event in the dirt cover tk2d animation
	private void CreamBlink(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		// After one more StuckIdle it shows 1F_EM1 and keeps Chicky from moving. Only Cream's tap
		// is open at the end of the opening.
		creamSub.AnimationCompleted = null;
		creamSub.Play("StuckIdle");
		creamSub.AnimationCompleted = delegate
		{
			creamSub.AnimationCompleted = null;
			ShowButton("1F_EM1", firstFloorButtons);
			_reinstateWithHandler = false;
			ReinstateWithCheck();
			chicky.GetComponent<Movement>().SetCanMove(false);
		};
	}
	
	/// <summary>
	/// Example: tap 1 plays Squeeze and, on its event, shows HouseCrack and plays crack 1. Tap 2
	/// plays crack 2, tap 3 plays SqueezeBack with crack 3 and hides creamSub, and tap 4 starts the
	/// kick-house cutscene.
	/// </summary>
	private void CreamTriesToSqueezeThrough()
	{
		_callCreamCount++;
		CustomLogger.Log("Clicked " + _callCreamCount + " time(s).");
		switch (_callCreamCount)
		{
			case 1:
				creamSub.Play("Squeeze");
				AudioController.Play("S4_CreamSqueeze", 1f, 0f, 0f);
				creamSub.AnimationEventTriggered = delegate 
				(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender, int index)
				{
					foreach (GameObject target in changeList)
					{
						if (target.name.Equals("HouseCrack"))
						{
							// HouseCrack stays hidden until this first squeeze event. Later
							// squeezes only change its clip.
							target.renderer.enabled = true;
							break;
						}
					}
					houseCrack.Play("S4_HouseCrack1");
					creamSub.AnimationEventTriggered = null;
				};
				
				creamSub.AnimationCompleted = delegate(tk2dSpriteAnimator animatorSender, 
													   tk2dSpriteAnimationClip clipSender)
				{
					ShowFloorButtonsOnLevel(movement.GetFloorLevel());
					creamSub.AnimationCompleted = null;
					// Cases 1 to 3 give input back when their squeeze ends. Case 4 leaves that to
					// CreamNeedsEnergy at the end of the cutscene chain.
					blocker.Unblock();
				};
				break;
			case 2:
				creamSub.Play("Squeeze");
				AudioController.Play("S4_CreamSqueeze", 1f, 0f, 0f);
				creamSub.AnimationEventTriggered = delegate
				(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender, int index)
				{
					houseCrack.Play("S4_HouseCrack2");
					creamSub.AnimationEventTriggered = null;
				};
				
				creamSub.AnimationCompleted = delegate(tk2dSpriteAnimator animatorSender, 
													   tk2dSpriteAnimationClip clipSender)
				{
					ShowFloorButtonsOnLevel(movement.GetFloorLevel());
					creamSub.AnimationCompleted = null;
					blocker.Unblock();
				};
				break;
			case 3:
				creamSub.Play("SqueezeBack");
				AudioController.Play("S4_CreamSqueeze", 1f, 0f, 0f);
				creamSub.AnimationEventTriggered = delegate
				(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender, int index)
				{
					houseCrack.Play("S4_HouseCrack3");
					creamSub.AnimationEventTriggered = null;
				};
				
				creamSub.AnimationCompleted = delegate(tk2dSpriteAnimator animatorSender, 
													   tk2dSpriteAnimationClip clipSender)
				{
					ShowFloorButtonsOnLevel(movement.GetFloorLevel());
					creamSub.AnimationCompleted = null;
					creamSub.renderer.enabled = false;
					blocker.Unblock();
				};
				break;
			case 4:
				ToneDownBGM();
				// The cutscene grows from zero scale in 0.2 s, and it is only played once that
				// tween has finished.
				LeanTween.scale(kickHouseCutscene.gameObject, Vector3.one, 0.2f).onComplete = () =>
				{
					AudioController.Play("S4_CreamExitsHouse", 1f, 0f, 0f);
					kickHouseCutscene.play();
					kickHouseCutscene.addTrigger(FirstCutsceneUpdate, 50);
					// Fires one frame before the end, so this handler runs before on_stop_play
					// calls DeleteThisCutscene and destroys the clip.
					kickHouseCutscene.addTrigger(FirstCutscenePostUpdate, kickHouseCutscene.currentSequence.endFrame - 1);
					kickHouseCutscene.on_stop_play += DeleteThisCutscene;
				};
				break;
		}
	}
	
	/// <summary>
	/// Runs at cutscene frame 50. It hides 1F_EM1 and frees Chicky while the cutscene keeps
	/// playing.
	/// </summary>
	private void FirstCutsceneUpdate(GAFMovieClip _Clip)
	{
		HideFirstFloorButton("1F_EM1");
		stageMaster.SetSwitchWithPlayback(false);
		chickyAnim.Play("Idle");
		chicky.GetComponent<Movement>().SetCanMove(true);
	}
	
	/// <summary>
	/// Swaps the wood cover for the hole, moves the rock back to z 2, shows the real Cream sprite
	/// in place of the crack, shrinks the cutscene away, and opens the emoticon bubble after a 0.5
	/// s delay.
	/// </summary>
	private void FirstCutscenePostUpdate(GAFMovieClip _Clip)
	{
		UI_Handler.SwitchPlayerWithoutPlayback();
		AudioController.Stop("S4_CreamExitsHouse", 0.3f);
		foreach (GameObject target in changeList)
		{
			if (target.name.Equals("HouseWoodCover"))
			{
				target.renderer.enabled = false;
			}
			else if (target.name.Equals("HouseWoodHole"))
			{
				target.renderer.enabled = true;
			}
			else if (target.name.Equals("Rock"))
			{
				target.transform.position = new Vector3(target.transform.position.x,
														target.transform.position.y, 2f);
			}
		}
		houseCrack.renderer.enabled = false;
		cream.renderer.enabled = true;
		LeanTween.scale(kickHouseCutscene.gameObject, Vector3.zero, 0.2f);
		LeanTween.scale(emoticonBubble, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f)
		.onComplete = CreamNeedsEnergy;
	}
	
	/// <summary>
	/// Plays the NeedEnergy bubble, then Cream's LayDown, then shrinks the bubble. After that it
	/// sets Cream's special trigger to 1, enables every worm, and gives input and the UI back.
	/// </summary>
	private void CreamNeedsEnergy()
	{
		tk2dSpriteAnimator bubbleAnimator = emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>();
		AudioController.Play("E_NeedEnergy", 1f, 0f, 0f);
		bubbleAnimator.Play("E_NeedEnergy");
		bubbleAnimator.AnimationCompleted = delegate
			(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender)
		{
			bubbleAnimator.AnimationCompleted = null;
			creamAnim.Play("LayDown");
			creamAnim.AnimationCompleted = delegate
				(tk2dSpriteAnimator creamSender, tk2dSpriteAnimationClip creamClipSender)
			{
				creamAnim.AnimationCompleted = null;
				LeanTween.scale(emoticonBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(0.5f)
				.onComplete = () =>
				{
					cream.GetComponent<Movement>().EnableSpecialTrigger();
					cream.GetComponent<Movement>().SetSpecialTrigger(1);
					EventWorm.Instance.EnableAllWorms();
					blocker.Unblock();
					UI_Handler.SetVisible(true);
				};
			};
		};
	}

	//TEAMWORK: CHICKY'S SIMON SAYS
	private void PreCallTheChicksOver()
	{
		// Chicky walks to x 265 first. TurnLeft runs once LateUpdate sees her stop.
		MovePlayerTo(265f);
		_turnLeftTrigger = true;
	}
	
	/// <summary>
	/// Hides Chicky and shows the ChickySub sprite for the call animation. Both branches end the
	/// same way: the real sprite returns facing flipped, and the floor buttons and camera tracking
	/// are restored.
	/// </summary>
	private void TurnLeft()
	{
		GameObject[] substituteList = GameObject.FindGameObjectsWithTag("Substitute");
		// Camera tracking stays off while the substitute sprite plays. The final callback turns it
		// back on.
		Camera.main.GetComponent<CameraTracker>().enabled = false;
		_turnLeftTrigger = false;
		foreach(GameObject target in substituteList)
		{
			if(target.name.Equals("ChickySub"))
			{
				GameObject chickySub = target;
				chickySub.renderer.enabled = true;
				chicky.renderer.enabled = false;
				MovePlayerTo(328f);
				if(chicky.GetComponent<Movement>().IsFacingRight())
				{
					chickySub.GetComponent<tk2dSpriteAnimator>().Play("TurnLeft");
					chickySub.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate 
						(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender)
					{
						chickySub.GetComponent<tk2dSpriteAnimator>().Play("AskChicksForHelp");
						chickySub.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate
						(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip eventClipSender, int index)
						{
							AudioController.Play("S4_ChickyCallsTheChicksOver", 1f, 0f, 0f);
							chickySub.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
						};
						chickySub.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate 
							(tk2dSpriteAnimator askSender, tk2dSpriteAnimationClip askClipSender)
						{
							chicky.GetComponent<Movement>().FlipSprite(true);
							chickySub.renderer.enabled = false;
							chicky.renderer.enabled = true;
							_reinstateWithHandler = true;
							ReinstateWithCheck();
							ShowFloorButtonsOnLevel(movement.GetFloorLevel());
							Camera.main.GetComponent<CameraTracker>().enabled = true;
							chickySub.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
						};
						// The chicks' reaction starts together with AskChicksForHelp, not after
						// it, so the two play side by side.
						StartCoroutine(CallTheChicksOver());
					};
				}
				else
				{
					chickySub.GetComponent<tk2dSpriteAnimator>().Play("AskChicksForHelp");
					chickySub.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate
						(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender, int index)
					{
						AudioController.Play("S4_ChickyCallsTheChicksOver", 1f, 0f, 0f);
						chickySub.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
					};
					chickySub.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate 
						(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender)
					{
						chicky.GetComponent<Movement>().FlipSprite(true);
						chickySub.renderer.enabled = false;
						chicky.renderer.enabled = true;
						_reinstateWithHandler = true;
						ReinstateWithCheck();
						ShowFloorButtonsOnLevel(movement.GetFloorLevel());
						Camera.main.GetComponent<CameraTracker>().enabled = true;
						chickySub.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
					};
					StartCoroutine(CallTheChicksOver());
				}
			}
		}
	}
	
	/// <summary>
	/// Waits 4 s, then blocks exit 3 and turns off 1F_EM2's condition while the two chicks play
	/// their check-worm clips. Only the second chick's completion turns the button and the exit
	/// back on.
	/// </summary>
	private IEnumerator CallTheChicksOver()
	{
		yield return new WaitForSeconds(4f);
		
		HitButton buttonTarget = null;
		wormEvent.BlockExitNo(3);
		foreach(HitButton button in firstFloorButtons)
		{
			if(button.name.Equals("1F_EM2"))
			{
				buttonTarget = button;
				buttonTarget.SetCondition(false);
			}
		}
		
		GameObject target;
		GameObject target2;
		foreach(GameObject item in animations)
		{
			if(item.name.Equals("TinyChickyW1"))
			{
				// target and target2 are captured by the callbacks, which then restart each
				// chick's random animations.
				target = item;
				tk2dSpriteAnimator targetAnim = target.GetComponent<tk2dSpriteAnimator>();
				target.GetComponent<PlayAnimationAtRandom>().StopAllRandomAnimations();
				targetAnim.Play("S4_ChickCheckWorm1");
				targetAnim.AnimationCompleted = delegate 
					(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender) 
				{
					target.GetComponent<PlayAnimationAtRandom>().RestartRandomAnimations();
					target.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
				};
			}
			else if(item.name.Equals("TinyChickyW2"))
			{
				target2 = item;
				tk2dSpriteAnimator targetAnim = target2.GetComponent<tk2dSpriteAnimator>();
				target2.GetComponent<PlayAnimationAtRandom>().StopAllRandomAnimations();
				targetAnim.Play("S4_ChickCheckWorm2");
				targetAnim.AnimationCompleted = delegate 
					(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender) 
				{
					target2.GetComponent<PlayAnimationAtRandom>().RestartRandomAnimations();
					target2.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
					buttonTarget.SetCondition(true);
					wormEvent.UnblockExitNo(3);
				};
			}
		}
	}
	
	//TEAMWORK: OPENING THE WAY
	private void ChickyMovesToTheRock()
	{
		// Exit 1 is blocked as soon as the walk to x -48.2 begins. The push itself starts from
		// LateUpdate.
		MovePlayerTo(-48.2f);
		_pushRockTrigger = true;
		wormEvent.BlockExitNo(1);
	}
	
	/// <summary>
	/// If Chicky faces left, she is flipped and plays TurnRight before pushing. Otherwise the push
	/// starts at once. Both paths hide the rock and move it, then show it again on the second event
	/// of PushRock.
	/// </summary>
	private void ChickyPushesTheRock()
	{
		GameObject rock = null;
		_pushRockTrigger = false;
		foreach(GameObject target in changeList)
		{
			if(target.name.Equals("Rock"))
			{
				rock = target;
				break;
			}
		}
		HideFirstFloorButton("1F_EM3");
		if(!chicky.GetComponent<Movement>().IsFacingRight())
		{
			chicky.GetComponent<Movement>().FlipSprite(false);
			chickyAnim.Play("TurnRight");
			chickyAnim.AnimationCompleted = delegate 
				(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender)
			{
				HideAndMoveTheRock(rock);
				chickyAnim.Play("PushRock");
					// The first PushRock event plays the sound and swaps in a handler for the
					// second event, which shows the rock at its new place.
					chickyAnim.AnimationEventTriggered = delegate
					(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip eventClipSender, int index)
					{
						AudioController.Play("S4_PushRock", 1f, 0f, 0f);
						chickyAnim.AnimationEventTriggered = delegate 
							(tk2dSpriteAnimator _animatorSender, tk2dSpriteAnimationClip _clipSender, int _index)
						{
							chickyAnim.AnimationEventTriggered = null;
							rock.renderer.enabled = true;
						};
					};
				chickyAnim.AnimationCompleted = delegate 
					(tk2dSpriteAnimator pushSender, tk2dSpriteAnimationClip pushClipSender)
				{
					_reinstateWithHandler = true;
					ReinstateWithCheck();
					chickyAnim.AnimationCompleted = null;
				};
			};
		}
		else
		{
			HideAndMoveTheRock(rock);
			chickyAnim.Play("PushRock");
			chickyAnim.AnimationEventTriggered = delegate
					(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender, int index)
			{
				AudioController.Play("S4_PushRock", 1f, 0f, 0f);
				chickyAnim.AnimationEventTriggered = delegate 
						(tk2dSpriteAnimator _animatorSender, tk2dSpriteAnimationClip _clipSender, int _index)
				{
					chickyAnim.AnimationEventTriggered = null;
					rock.renderer.enabled = true;
				};
			};
			chickyAnim.AnimationCompleted = delegate 
				(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender)
			{
				_reinstateWithHandler = true;
				ReinstateWithCheck();
				chickyAnim.AnimationCompleted = null;
			};
		}
	}
	
	/// <summary>
	/// The rock is hidden before its move to x -1.8, z 2, so the jump is not seen.
	/// </summary>
	private void HideAndMoveTheRock(GameObject rock)
	{
		rock.renderer.enabled = false;
		rock.transform.position = new Vector3(-1.8f, rock.transform.position.y, 2f);
	}
	
	//TEAMWORK: HER TO WORM
	private void CreamEatsTheWorm()
	{
		// Looks up HappyRay the same way PostAntsPuzzle does, picking the last match.
		GameObject lightObject = null;
		foreach (GameObject target in changeList)
		{
			if(target.name.Equals("HappyRay"))
			{
				lightObject = target;
			}
		}
		creamAnim.Play("GotWorm");
		AudioController.Play("S4_CreamGotWorm", 1f, 0f, 0f);
		wormEvent.wormCreamTries.GetComponent<tk2dSpriteAnimator>().Play("S4_WormEaten");
		wormEvent.wormCreamTries.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate 
		(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender)
		{
			// shader is pointed at the worm so the 3 s fade from 1 to 0 acts on it. shader keeps
			// this value afterward; TeamworkPushThree looks SHADER up again before its cutscene.
			shader = wormEvent.wormCreamTries;
			LeanTween.value(wormEvent.wormCreamTries, ShadeFader, 1f, 0f, 3f)
			.onComplete = () =>
			{
				wormEvent.wormCreamTries.renderer.enabled = false;
				HideFirstFloorButton("1F_EM4");
				foreach(HitButton button in firstFloorButtons)
				{
					if(button.name.Equals("1F_EM2"))
					{
						// Disables 1F_EM2 for good once the worm has been eaten.
						button.DisableButton();
					}
				}
				stageMaster.SetSwitchWithPlayback(true);
			};
			wormEvent.wormCreamTries.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
		};
		// The ray grows on Cream's GotWorm event and shrinks in the final callback after the
		// bubble closes.
		creamAnim.AnimationEventTriggered = delegate
			(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender, int index)

		{
			LeanTween.scale(lightObject, Vector3.one, 0.5f);
			creamAnim.AnimationEventTriggered = null;
		};
		creamAnim.AnimationCompleted = delegate
			(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender)
		{
			ShowEmoticonBubble(0.5f);
			emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().Play("E_EnergyFull");
			emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().AnimationCompleted = delegate
				(tk2dSpriteAnimator bubbleSender, tk2dSpriteAnimationClip bubbleClipSender)
			{
				LeanTween.scale(emoticonBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad)
				.setDelay(0.5f).onComplete = () =>
				{
					LeanTween.scale(lightObject, Vector3.zero, 0.5f);
					// Resets Cream's special trigger and disables all worms, so the worm
					// interaction cannot start again.
					cream.GetComponent<Movement>().ResetSpecialTrigger();
					wormEvent.DisableAllWorms();
					_reinstateWithHandler = true;
					ReinstateWithCheck();
					FindObjectOfType<LookAtActiveChar>().enabled = true;
					creamAnim.AnimationCompleted = null;
				};
			};
		};
	}
	
	//TEAMWORK: FENCE POST - PRE PUZZLE
	private void ThinkOfSister()
	{
		// Only Chicky reacts. When Cream is active nothing plays, and control comes straight back.
		if(player == chicky)
		{
			chickyAnim.Play("LookUp");
			chickyAnim.AnimationCompleted = delegate 
				(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender) 
			{
				chickyAnim.Play("LookUpBlink");
				chickyAnim.AnimationCompleted = null;
			};
			ShowEmoticonBubble(0.5f);
			AudioController.Play("S1_FatChickExclamation", 1f, 0f, 0f);
			emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().Play("E_Cream");
			emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().AnimationCompleted = delegate
				(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender)
			{
				// The bubble hides as soon as its clip ends, and Chicky looks back down.
				HideEmoticonBubble(0f, true);
				chickyAnim.Play("LookDown");
			};
		}
		else
		{
			Reinstate();
		}
	}
	
	//TEAMWORK: SCENT OF WATER
	private void TestTheWater()
	{
		// Cleared first, so the step runs once per Exit tap.
		_puddleTrigger = false;
		if(player == chicky)
		{
			if(!chicky.GetComponent<Movement>().IsFacingRight())
			{
				chicky.GetComponent<Movement>().FlipSprite(false);
			}
			AudioController.Play("S1_ChickyIsAfraidOfWater", 1f, 0f, 0f);
			chickyAnim.Play("TryWater");
			chickyAnim.AnimationCompleted = delegate 
				(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender) 
			{
				_reinstateWithHandler = true;
				ReinstateWithCheck();
				chickyAnim.AnimationCompleted = null;
			};
		}
		else
		{
			if(!cream.GetComponent<Movement>().IsFacingRight())
			{
				cream.GetComponent<Movement>().FlipSprite(false);
			}
			creamAnim.Play("WalkOnPuddle");
			// The bubble is moved to a fixed spot at (610, 70) while Cream crosses the puddle. Its
			// old position is saved so the completion handler can put it back.
			Vector3 initialLocation = emoticonBubble.transform.position;
			emoticonBubble.transform.position = new Vector3(610f,70f, emoticonBubble.transform.position.z);
			// Three events in a row. The first starts the splash sound, the second stops it and
			// shows the E_Chicky bubble, and the third plays the sound again with 2.5 as its last
			// argument.
			creamAnim.AnimationEventTriggered = delegate
				(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender, int index)
			{
				AudioController.Play("S4_CreamWalkOnWater", 1f, 0f, 0f);
				creamAnim.AnimationEventTriggered = delegate 
					(tk2dSpriteAnimator _animatorSender, tk2dSpriteAnimationClip _clipSender, int _index)
				{
					AudioController.Stop("S4_CreamWalkOnWater", 0.3f);
					ShowEmoticonBubble(0.5f);
					emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().Play("E_Chicky");
					emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().AnimationCompleted = delegate 
						(tk2dSpriteAnimator bubbleSender, tk2dSpriteAnimationClip bubbleClipSender)
					{
						HideEmoticonBubble(0f, false);
					};
					creamAnim.AnimationEventTriggered = delegate 
					(tk2dSpriteAnimator stepSender, tk2dSpriteAnimationClip stepClipSender, int _Index) 
					{
						AudioController.Play("S4_CreamWalkOnWater", 1f, 0f, 2.5f);
						creamAnim.AnimationEventTriggered = null;
					};
				};
			};
				
			creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator animationSender, 
													tk2dSpriteAnimationClip clipSender) 
			{
				AudioController.Stop("S4_CreamWalkOnWater", 0.3f);
				_reinstateWithHandler = true;
				ReinstateWithCheck();
				creamAnim.AnimationCompleted = null;
				emoticonBubble.transform.position = initialLocation;
			};
			
		}
	}
	
	//TEAMWORK: SUGGEST TEAMWORK
	private void SuggestTeamworkToSister()
	{
		// Cleared first, because LateUpdate would call this again on every frame both sisters
		// stand still.
		_teamworkTrigger = false;
		FindObjectOfType<LookAtActiveChar>().enabled = false;
		
		// shader points at ForegroundFencePost during the fade and is restored from originalShader
		// when the fade completes.
		GameObject originalShader = shader;
		foreach (GameObject target in changeList)
		{
			if(target.name.Equals("ForegroundFencePost"))
			{
				shader = target;
				break;
			}
		}
		
		// The fade runs only while the fence post's alpha is exactly 1.
		if(fencepost.GetComponent<tk2dSprite>().color.a == 1f)
		{
			LeanTween.value(fencepost, ShadeFader, 1f, 0.5f, 0.5f).onComplete = () =>
			{
				shader = originalShader;
			};
		}
			
		chicky.GetComponent<Movement>().SetCanMove(false);
		cream.GetComponent<Movement>().SetCanMove(false);
		// Each sister either plays TurnLeft and reports when it ends, or is flipped and reports at
		// once. TeamworkMoveToPosition waits for both reports.
		if(chicky.GetComponent<Movement>().IsFacingRight())
		{
			chickyAnim.Play("TurnLeft");
			chickyAnim.AnimationCompleted = delegate 
				(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender)
			{
				chickyAnim.AnimationCompleted = null;
				TeamworkMoveToPosition();
			};
		}
		else
		{
			chicky.GetComponent<Movement>().FlipSprite(false);
			TeamworkMoveToPosition();
		}
		if(cream.GetComponent<Movement>().IsFacingRight())
		{
			creamAnim.Play("TurnLeft");
			creamAnim.AnimationCompleted = delegate 
				(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender)
			{
				creamAnim.AnimationCompleted = null;
				TeamworkMoveToPosition();
			};
		}
		else
		{
			cream.GetComponent<Movement>().FlipSprite(false);
			TeamworkMoveToPosition();
		}
	}
	
	//Check for flag before continuing
	private void TeamworkMoveToPosition()
	{
		// Example: the first report raises the flag to 1 and returns, and the second raises it to
		// 2 and goes on. The flag is never lowered.
		_teamworkFlag++;
		if(_teamworkFlag < 2) 
		{
			return;
		}
		
		//Retain the last player because during toggle call, the Main Player is assumed to be Cream based on the index.
		GameObject.FindGameObjectWithTag("InactivePlayer").GetComponent<Movement>().enabled = false;
		HideButton("Exit", firstFloorButtons);
		creamAnim.Play("TeamworkPush1");
		chickyAnim.Play("TeamworkPush1");
		// Chicky's first TeamworkPush1 event opens the story bubble and its audio. The music is
		// raised again after the bubble shrinks.
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator animatorSender, 
													  tk2dSpriteAnimationClip clipSender, int index)
		{
			ShowStoryBubble(0.5f);
			AudioController.Play("S4C_SuggestTeamworkToSister", 1f, 1f, 0f);
			storyBubble.GetComponentInChildren<tk2dSpriteAnimator>().Play("SS4_Teamwork");
			storyBubble.GetComponentInChildren<tk2dSpriteAnimator>().AnimationCompleted = delegate 
				(tk2dSpriteAnimator storySender, tk2dSpriteAnimationClip storyClipSender)
			{
				LeanTween.scale(storyBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad)
				.setDelay(0.5f).onComplete = () =>
				{
					ToneUpBGM();
				};
			};
			chickyAnim.AnimationEventTriggered = null;
		};
		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator animationSender, 
												 tk2dSpriteAnimationClip clipSender)
		{
			AudioController.Stop("S4C_SuggestTeamworkToSister", 0.5f);
			_reinstateWithHandler = false;
			ReinstateWithCheck();
			chickyAnim.AnimationCompleted = null;
		};
	}

	//TEAMWORK: FENCE POST - POST PUZZLE
	private void TeamworkPushOne()
	{
		// All three pushes play S4C_SuggestTeamworkToSister with a larger last argument each time:
		// 11.3, 14 and 17.5.
		creamAnim.Play("TeamworkPush2");
		chickyAnim.Play("TeamworkPush2");
		
		fencepost.GetComponent<tk2dSpriteAnimator>().Play("S4_FencePostPushed1");
		AudioController.Play("S4C_SuggestTeamworkToSister", 1f, 0f, 11.3f);
		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator animationSender, 
												 tk2dSpriteAnimationClip clipSender)
		{
			AudioController.Stop("S4C_SuggestTeamworkToSister", 0.5f);
			chickyAnim.AnimationCompleted = null;
			_reinstateWithHandler = false;
			ReinstateWithCheck();
		};
	}
	
	private void TeamworkPushTwo()
	{
		creamAnim.Play("TeamworkPush3");
		chickyAnim.Play("TeamworkPush3");
		AudioController.Play("S4C_SuggestTeamworkToSister", 1f, 0f, 14f);
		fencepost.GetComponent<tk2dSpriteAnimator>().Play("S4_FencePostPushed2");
		
		// The fence post stops at its event frame and waits there. Cream's second event later
		// resumes it.
		fencepost.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate 
		(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender, int index) 
		{
			AudioController.Stop("S4C_SuggestTeamworkToSister", 0.3f);
			fencepost.GetComponent<tk2dSpriteAnimator>().Pause();
			fencepost.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
		};
		
		// Cream pauses on her first event and arms a second event handler, then gives control
		// back. TeamworkPushThree resumes Cream, and when Cream reaches that second event the
		// paused fence post resumes.
		creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator animatorSender, 
													 tk2dSpriteAnimationClip clipSender, int index) 
		{
			creamAnim.Pause();
			
			creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator _animatorSender, 
														 tk2dSpriteAnimationClip _clipSender, int _index) 
			{
				fencepost.GetComponent<tk2dSpriteAnimator>().Resume();
				creamAnim.AnimationEventTriggered = null;
			};
			
			_reinstateWithHandler = false;
			ReinstateWithCheck();
		};
	}
	
	private void TeamworkPushThree()
	{
		// Moves the fence post to z 0 before the final push.
		fencepost.transform.position = new Vector3(fencepost.transform.position.x, fencepost.transform.position.y, 0f);
		AudioController.Play("S4C_SuggestTeamworkToSister", 1f, 0f, 17.5f);
		creamAnim.Resume();
		creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator animationSender, 
												 tk2dSpriteAnimationClip clipSender)
        {
			// Points shader back at the SHADER object, undoing any earlier reassignment before the
			// cutscene.
			foreach (GameObject target in changeList)
			{
				if(target.name.Equals(SHADER))
				{
					shader = target;
				}
			}
			ToneDownBGM();
			fencePostCutscene.play();
			// The cutscene triggers fire at frame 165 (sounds), at frame 200 (fence post swapped
			// for the ants nest) and at 10 frames before the end (the scene is reset). The pole
			// toss sound is cut after 7.5 s.
			fencePostCutscene.addTrigger(SecondCutsceneUpdate, 165);
			fencePostCutscene.addTrigger(SecondCutsceneUpdateTwo, 200);
			fencePostCutscene.addTrigger(SecondCutscenePostUpdate, fencePostCutscene.currentSequence.endFrame - 10);
			fencePostCutscene.on_stop_play += DeleteThisCutscene;
			AudioController.Play("S4C_PoleToss", 1f, 0f, 0f);
			LeanTween.delayedCall(7.5f, () =>{AudioController.Stop("S4C_PoleToss", 0.3f);});
			
            creamAnim.AnimationCompleted = null;
        };
	}
	
	private void SecondCutsceneUpdate(GAFMovieClip _Clip)
	{
		AudioController.Play("S4C_FencePostFlipInSky", 1f, 0f, 0f);
		AudioController.Play("S4C_FencePostFallFromSky", 1f, 3f, 0f);
	}
	
	private void SecondCutsceneUpdateTwo(GAFMovieClip _Clip)
	{
		//RUN APPROPRIATE EVENTS FOR APPERANCE OF THE ANTS
		fencepost.renderer.enabled = false;
		antsNest.renderer.enabled = true;
		antsNest.GetComponent<tk2dSpriteAnimator>().Play();
	}
	
	/// <summary>
	/// Puts Cream at x 300 and Chicky at x 235, facing right. It shows Exit and 1F_EM7 and hides
	/// 1F_EM5, so no more push taps come in.
	/// </summary>
	private void SecondCutscenePostUpdate(GAFMovieClip _Clip)
	{
		cream.transform.position = new Vector3(300f, cream.transform.position.y, cream.transform.position.z);
		chicky.transform.position = new Vector3(235f, chicky.transform.position.y, chicky.transform.position.z);
		if(!chicky.GetComponent<Movement>().IsFacingRight())
		{
			chicky.GetComponent<Movement>().FlipSprite(false);	
		}
		chickyAnim.Play("Idle");
		creamAnim.Play("TiredBreathe");
		
		ShowButton("Exit", firstFloorButtons);
		ShowButton("1F_EM7", firstFloorButtons);
		HideButton("1F_EM5", firstFloorButtons);
		
		UI_Handler.SwitchPlayerWithoutPlayback();
		
		tk2dSpriteAnimator puddleAnim = null;
		foreach (GameObject target in animations)
		{
			if(target.name.Equals("Puddle"))
			{ 
				puddleAnim = target.GetComponent<tk2dSpriteAnimator>();
			}
		}
		
		// The puddle clip plays the post dropping in. When it ends, Cream sits down, shows
		// NeedEnergy, yawns, and only then are both sisters freed.
		puddleAnim.Play("S4_FencePostDrops");
		puddleAnim.AnimationEventTriggered = delegate
		(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender, int index)
		{
			AudioController.Play("S4C_FencePostFallInWater", 1f, 0f, 0f);
		};
		
		puddleAnim.AnimationCompleted = delegate
		(tk2dSpriteAnimator animatorSender, tk2dSpriteAnimationClip clipSender)
		{
			creamAnim.Play("TiredSitDown");
			creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator animationSender, 
													tk2dSpriteAnimationClip sitClipSender)
			{
				Transform target = emoticonBubble.transform;
				// Lowers the bubble by 20 local units. It is not moved back in this method.
				target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y - 20f,
												   target.localPosition.z);
				ShowEmoticonBubble(0.2f);
				AudioController.Play("E_NeedEnergy", 1f, 0.5f, 0f);
				emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().Play("E_NeedEnergy");
				emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().
					AnimationCompleted = delegate 
					(tk2dSpriteAnimator bubbleSender, tk2dSpriteAnimationClip bubbleClipSender)
				{
					creamAnim.Play("TiredYawn");
					creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator yawnSender, 
															tk2dSpriteAnimationClip yawnClipSender)
					{
						Movement chickyMove = chicky.GetComponent<Movement>();
						Movement creamMove = cream.GetComponent<Movement>();
						
						chickyMove.SetCanMove(true);
						creamMove.SetCanMove(true);
						// The push turned the inactive sister's Movement off, whoever led: both walk again.
						chickyMove.enabled = true;
						creamMove.enabled = true;
						chickyMove.StopInPlace();
						creamMove.EnableSpecialTrigger();
						// Special trigger 2 is the third value Cream gets here, after 1 at the end
						// of the opening and 0 on the ants path.
						creamMove.SetSpecialTrigger(2);
						stageMaster.SetSwitchWithPlayback(false);
						_reinstateWithHandler = true;
						ReinstateWithCheck();
						creamAnim.AnimationCompleted = null;
					};
					HideEmoticonBubble(0.2f, false);
					emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().AnimationCompleted = null;
				};
				// Clears the sit-down handler. The yawn handler is installed later from the bubble
				// callback, so this line does not remove it.
				creamAnim.AnimationCompleted = null;
			};
			puddleAnim.AnimationCompleted = null;
		};
	}
	
	//TEAMWORK: DISCOVER ANTS - PRE PUZZLE
	private void ChickyFindsAnts()
	{
		// Retargets 1F_EM7 to Cream with a left range of 200 and refreshes its range by hand.
		foreach (HitButton button in firstFloorButtons)
		{
			if (button.name.Equals("1F_EM7"))
			{
				button.GetComponent<HitButton>().leftRange = 200;
				button.GetComponent<HitButton>().manualUpdate = true;
				button.GetComponent<HitButtonManualUpdate>()._allowedTarget = cream;
				button.GetComponent<HitButtonManualUpdate>().UpdateRange();
			}
		}
		
		_antsTrigger = false;
		// When Chicky is selected, both sisters play FoundAnts and Chicky is moved to z 2. When
		// Cream is selected, she replays the puzzle intro alone.
		if(player == chicky)
		{
			if(!chicky.GetComponent<Movement>().IsFacingRight())
			{
				chicky.GetComponent<Movement>().FlipSprite(false);
			}
			chicky.transform.position = new Vector3(chicky.transform.position.x, chicky.transform.position.y, 2f);
			AudioController.Play("E_Shock", 1f, 0f, 0f);
			chickyAnim.Play("FoundAnts");
			creamAnim.Play("FoundAnts");
		}
		else
		{
			creamAnim.Play("RedoPuzzle2");
		}
		// Either way, the puzzle starts when Cream's clip finishes. For Chicky, a 3 s delayed call
		// puts her back at z 0 and moves her to x 320.
		creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator animationSender, 
												tk2dSpriteAnimationClip clipSender)
		{
			Camera.main.GetComponent<CameraTracker>().enabled = false;
			if(player == chicky)
			{
				LeanTween.delayedCall(3f, () =>
				{
					chicky.transform.position = new Vector3(chicky.transform.position.x, chicky.transform.position.y, 0f);
					ForceShiftCharacterPosition(chicky, 320f);
					chicky.GetComponent<Movement>().FlipSprite(false);
					chickyAnim.Play("Idle");
				});
			}
			else
			{
				movement.EnableSpecialTrigger();
				movement.SetSpecialTrigger(0);
			}
			
			StartAntsPuzzle();
			creamAnim.AnimationCompleted = null;
		};
	}
	
	//EXIT CONDITIONS
	private void AttemptExit()
	{
		// Before the fence push, Exit only sends the player to the puddle, and TestTheWater runs
		// once they stop.
		if(!_pushFenceTrigger)
		{
			_puddleTrigger = true;
		}
		else
		{
			//IF BOTH ARE TOGETHER
			if(BothAreTogether(30f))
			{
				if(!chicky.GetComponent<Movement>().IsFacingRight())
				{
					chicky.GetComponent<Movement>().FlipSprite(false);
				}
				if(!cream.GetComponent<Movement>().IsFacingRight())
				{
					cream.GetComponent<Movement>().FlipSprite(false);
				}
				chickyAnim.Play("JumpOnFencePost");
				chickyAnim.AnimationEventTriggered = delegate 
					(tk2dSpriteAnimator animationSender, tk2dSpriteAnimationClip clipSender, int index)
				{
					AudioController.Play("S4_ChickyLand", 1f, 0f, 0f);
					chickyAnim.AnimationEventTriggered = delegate 
					(tk2dSpriteAnimator _animatorSender, tk2dSpriteAnimationClip _clipSender, int _index)
					{
						chicky.transform.position = new Vector3(chicky.transform.position.x, chicky.transform.position.y, 2f);
						creamAnim.Play("WalkOnPuddle2");
						AudioController.Play("S4_CreamWalkOnWater", 1f, 4.3f, 2.5f);
						creamAnim.AnimationEventTriggered = delegate 
							(tk2dSpriteAnimator creamSender, tk2dSpriteAnimationClip creamClipSender, int __index)
						{
							settings.RewardAchievement("ACH2_02");
							creamAnim.AnimationEventTriggered = null;
						};
						chickyAnim.AnimationEventTriggered = delegate 
							(tk2dSpriteAnimator landSender, tk2dSpriteAnimationClip landClipSender, int ___index)
						{
							AudioController.Play("S4_ChickyLand", 1f, 0f, 0f);
							chickyAnim.AnimationEventTriggered = delegate 
						(tk2dSpriteAnimator exitSender, tk2dSpriteAnimationClip exitClipSender, int _Index)
							{
								LeanTween.value(shader, ShadeFader, 0f, 1f, 0.5f);
								chickyAnim.AnimationEventTriggered = null;
								PlayerPrefs.SetString("Chapter3", "Unlocked");
								// The unlock is saved before the level changes.
								PlayerPrefs.Save();
								Instantiate(Resources.Load("Prefabs/TemporaryTransitionHelper"));
								LoadLevel("MainMenu");
							};
						};
					};
				};
			}
			else
			{
				// If the sisters are apart, the selected one reacts and the exit does not happen.
				if(player == chicky) {ThinkOfSister();}
				else {TestTheWater();}
			}
		}
	}
	
	/// <summary>
	/// Turns off the condition of every first-floor button with this name, not just the first
	/// match.
	/// </summary>
	private void HideFirstFloorButton(string buttonName)
	{
		foreach(HitButton button in firstFloorButtons)
		{
			if(button.name.Equals(buttonName))
			{
				HitButton _button = button; 
				_button.SetCondition(false);
			}
		}
	}
	
	/// <summary>
	/// Unsubscribes before destroying the clip, then raises the music lowered by ToneDownBGM at the
	/// start of each cutscene.
	/// </summary>
	private void DeleteThisCutscene(GAFMovieClip _Clip)
	{
		_Clip.on_stop_play -= DeleteThisCutscene;
		Destroy(_Clip.gameObject);
		ToneUpBGM();
	}
	
	/// <summary>
	/// Drops the references held by the scene and its base when the object is destroyed.
	/// </summary>
	void OnDestroy()
	{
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
