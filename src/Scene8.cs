using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scene8 : InteractionBase 
{
	#region Initialisation
	/// <summary>
	/// Target z angle of the truck head; TruckHeadShiftUpwards tweens the head to zero and then
	/// back to this value.
	/// </summary>
	private const float TRUCK_ROTATION_DEGREES = -0.9f;
	private const float CLAMP_LEFT = -120f;									// Cream's default clamps
	private const float CLAMP_RIGHT = 1665f;

	private const int FARMER_THINK_MAXLOOP = 2;								// Number of times to loop farmer to check his lost key.

	private const float DIFF_CREAM_BIRDHOUSE = 28f;							// The diff between Cream and the birdhouse's x position during birdhouse interaction.
	private const float DIFF_CHICKY_BIRDHOUSE = 25f;						// The diff between Chicky and the birdhouse's x position during birdhouse interaction.

	/// <summary>
	/// Chicky's override clamps: L2 with R1 confine him to 840..1665 while the farmer is behind the
	/// truck, and L1 with R1 give back -120..1665 when the farmer walks back.
	/// </summary>
	private const float CHICKY_BOUND_L1 = -120f;
	private const float CHICKY_BOUND_R1 = 1665f;							// Default clamps.
	private const float CHICKY_BOUND_L2 = 840f;
	private const float CHICKY_BOUND_R2 = 1665f;							// Alternate clamps.

	/// <summary>
	/// Cream's override clamps: L1 with R1 (-120..735) once the farmer heads back, L1 with
	/// CREAM_CARTPOINT (-120..300) while he walks behind the truck, and L1 with R2 (-120..574) once
	/// his feed loop starts.
	/// </summary>
	private const float CREAM_BOUND_L1 = -120f;
	private const float CREAM_BOUND_R1 = 735f;
	private const float CREAM_BOUND_L2 = -120f;
	private const float CREAM_BOUND_R2 = 574f;

	/// <summary>
	/// currentTool holds one of these. TOP and BTM each open one latch in ChickyUsesTool, BAR is
	/// the only tool that makes the rod clip play at the birdhouse, and KEY is set when Chicky gets
	/// the key.
	/// </summary>
	private const int TOOLTYPE_INCORRECT = 0;								// Current tool Chicky holds type
	private const int TOOLTYPE_TOP = 1;
	private const int TOOLTYPE_BTM = 2;
	private const int TOOLTYPE_BAR = 3;
	private const int TOOLTYPE_HAMMER = 4;
	private const int TOOLTYPE_WRENCH = 5;
	private const int TOOLTYPE_KEY = 9;

	/// <summary>
	/// UpdateAchievementCriteria compares the count with == and runs after every increment, so the
	/// achievement is granted at the moment the eighth deflation happens.
	/// </summary>
	private const int TIMES_NEEDED_TO_DEFLATE_TYRE = 8;						// Number of times player needs to unplug the tube to complete the achievement

	private const int PATH_UNLOCK_BY_PICKLOCKING = 1;						// The way the player unlocks the cage; used in the ending.
	private const int PATH_UNLOCK_BY_KEY = 2;

	/// <summary>
	/// Latch stand points handed out by GetTruckPoint; the climb-on-Cream tap walks Chicky here,
	/// and Cream too when they are together, with Chicky 25 units right of Cream.
	/// </summary>
	private float CHICKY_TRUCKPOINT = 760f;		
	private float CREAM_TRUCKPOINT = 735f;									// Point where trigger in front of latch is activated
	/// <summary>
	/// Where FarmerWalksBehindTruck places Chicky when his failed-puzzle clip ends.
	/// </summary>
	private float CHICKY_UNDERTRUCKPOINT = 868f;							// Point where Chicky is underneath the car
	/// <summary>
	/// Cream's walk target and right clamp while the farmer is behind the truck.
	/// </summary>
	private float CREAM_CARTPOINT = 300f;
	/// <summary>
	/// Both are computed in Start from the birdhouse's x position.
	/// </summary>
	private float CHICKY_BIRDPOINT;
	private float CREAM_BIRDPOINT;

	#region GameObjects
	/// <summary>
	/// Replaced in StartUnlatchPuzzle by the object tagged PuzzleContainer, and destroyed after a
	/// successful puzzle.
	/// </summary>
	public GameObject unlatchPuzzle;
	private Puzzle6 puzzleScript;

	public GameObject disableWhenPuzzle1;									// Set of box colliders to disable when puzzle is active.
	public GameObject disableWhenPuzzle2;
	public GameObject disableWhenPuzzle3;
	public GameObject disableWhenPuzzle4;

	// Footage substitutes
	public GameObject chickySub;
	public GameObject chickySub2;											// Chicky substitute for SFX
	public GameObject chickySub3;											// Chicky substitute for Birdhouse
	/// <summary>
	/// Scaled in and played by ChickyUsesTool and shrunk back in CloseStoryBubbleSub; storySubMask
	/// is shown only for that span.
	/// </summary>
	public GAFMovieClip chickyStorySub;										// Chicky's storybubble substitute for animation
	public GameObject storySubMask;

	// Floor Buttons
	public GameObject _button1;												// Birdhouse button.
	public GameObject _button2;												// Tube button.
	public GameObject _button3;												// Latch button.
	public GameObject _button4;												// Climb up cream button.
	public GameObject _button5;												// Climb down from cream button.
	public GameObject _button6;												// Jump on truck button.
	public GameObject _button7;												// Toolbox button.
	public GameObject _button8;												// Unlatch truck button.
	public GameObject _button9;												// Shake birdhouse button.
	public GameObject _button10;											// Stop interaction with birdhouse button.
	public GameObject _button11;											// Steal key from farmer button.
	public GameObject _button12;											// Unlock cage button (after getting key).

	// Truck components
	public GameObject truckInputBlocker;
	public GameObject truckHead;
	public GameObject truckFrontTyre;
	public GameObject truckBackTyre;
	public GameObject truckSide;
	public GameObject truckBackdoor;
	public GameObject truckLatch;
	public GameObject truckBackload;

	public GameObject manhole;
	public GameObject bluebird;
	public GameObject bluebirdSub;											// Bluebird substitute for stealing key
	public GameObject birdhouse;
	public GameObject birdhouseGAF;
	public GameObject farmer;
	public GameObject farmerSub;
	public GameObject farmerReceiver;										// Receiver for farmer pumping gas SFX
	public GameObject farmerBehindTruckReceiver;
	public GameObject airLeak;

	public GameObject tube;
	public GameObject pumpSubR;
	public GameObject pumpSubL;

	public GameObject toolbox;
	public GameObject toolboxIconParent;
	public GameObject toolIcon;

	/// <summary>
	/// Selects between each farmer clip and its _noKey twin. CreamStealsKeyFromFarmerSuccessfully
	/// clears it, which also changes what DecideAnimationForBirdhouseInteraction does.
	/// </summary>
	public bool _farmerHasKey = true;											// Confirm farmer has key.

	public GAFMovieClip endingCutscene;
	public BoxCollider2D cutsceneCollider;
	#endregion

	/// <summary>
	/// farmerAnim is the clip that every farmer routine drives and subscribes to. SwitchFarmer
	/// points it at farmerOriAnim or farmerSubAnim, so handlers go on whichever farmer was switched
	/// in.
	/// </summary>
	private GAFMovieClip farmerAnim;
	private GAFMovieClip farmerOriAnim;
	private GAFMovieClip farmerSubAnim;

	/// <summary>
	/// The pump tube plays sequences matching the farmer's stage; EnableFarmerPumpingLoop restarts
	/// its PumpLoop together with the farmer's.
	/// </summary>
	private GAFMovieClip tubeAnim;
	private GAFMovieClip birdhouseAnim;
	/// <summary>
	/// Saved in Start so BirdhouseShakes can put the bluebird back before its fly-away clip.
	/// </summary>
	private Vector3 birdOriPos;

	private Movement chickyMvmnt;
	private Movement creamMvmnt;

	private tk2dSpriteAnimator bluebirdAnim;
	private tk2dSpriteAnimator bluebirdSubAnim;

	private string _clipName = string.Empty;
	/// <summary>
	/// Hold the IDs returned by addTrigger, so ClearPumpTrigger removes exactly the two triggers
	/// that the last LoopFarmerPumping call added.
	/// </summary>
	private string _pumpDownTrigger, _pumpUpTrigger;					// IDs of the pump sound triggers
	public int currentTool;									// Track current tool character uses

	/// <summary>
	/// Set when Chicky unplugs the tube while the farmer is pumping. The farmer reacts only when
	/// his current pump cycle ends, when EnableFarmerPumpingLoop reads and clears the flag.
	/// </summary>
	private bool _tyreIsFlat;								// Confirm that tyre is flat
	/// <summary>
	/// Set in FarmerWalksBehindTruck and cleared in FarmerWalksBackToTruck; while it is true,
	/// ChickyPullTube makes the unplug succeed at once.
	/// </summary>
	private bool _farmerBehindTruck;						// Confirm that farmer is behind truck
	/// <summary>
	/// Cleared after a failed attempt, so a later success no longer earns the first-try
	/// achievement.
	/// </summary>
	private bool _puzzleFirstTry = true;					// Only appear puzzle tutorial the first time only.

	/// <summary>
	/// Read only at the end of a feed-cow cycle; the key is taken then, through
	/// RequestCreamContinueAnimation.
	/// </summary>
	private bool _creamIsStealingKey = false;				// Confirm that Cream is stealing key when farmer is not around.
	/// <summary>
	/// Counts replays of the thinking clip; FarmerThinkingLoop resets it to zero when the farmer
	/// moves on.
	/// </summary>
	private int _farmerThinkLoop = 0;						// Track farmer's thinking counts

	/// <summary>
	/// These three flags are polled in LateUpdate and cleared when their action runs, so each
	/// action fires once per tap.
	/// </summary>
	private bool _climbOnCreamTrigger = false;				// Chicky climbs onto Cream after walking
	private bool _goToBirdhouseTogether = false;			// Chiky and Cream climb birdhouse after walking
	private bool _reinstateWhenIdle = false;				// Reinstate movability to player when character stops walking

	/// <summary>
	/// Set when Chicky climbs onto Cream and cleared when he climbs down; the latch button branches
	/// on it.
	/// </summary>
	private bool _chickyIsOnCream = false;					// To track if we need to play climbing animation after walking

	public bool _chickyHasTool = false;						// Confirm if Chicky has tools in his hand.
	private bool _toolboxIsOpen = false;					// Identify if the toolbox is open
	public bool _topLatchDone = false;						// Identify if the top latch has been unlocked successfully
	public bool _btmLatchDone = false;						// Identify if the bottom latch has been unlocked successfully

	/// <summary>
	/// When set at the end of a pump cycle, the farmer walks behind the truck instead of pumping
	/// again; EnableFarmerPumpingLoop clears it as it acts.
	/// </summary>
	private bool _puzzleTimeUp = false;						// Prep value for when puzzle time runs out.

	/// <summary>
	/// Set once the key is taken from the farmer. Before that, the birdhouse climb ends with a
	/// camera pan; after it, Chicky either uses the rod or cannot reach.
	/// </summary>
	public bool _canNowClimbBirdhouse = false;				// Trigger to climb birdhouse upon stealing key.
	/// <summary>
	/// Set by the rod event in ChickyTriggerUseRod; it picks the complete or incomplete shake
	/// sequence for the birdhouse.
	/// </summary>
	public bool _birdhouseComplete = false;					// Identifies whether Chicky has been to the birdhouse to use rod first.
	/// <summary>
	/// Set when the shake knocks the key loose during the fight loop. Jumping onto the truck then
	/// offers the unlock-cage button instead of the puzzle.
	/// </summary>
	public bool _chickyHasKey = false;

	private OptionMenu optMenu;
	private AudioObject endingBGM;
	/// <summary>
	/// Playback position of the ending music, saved on pause and used to resume it.
	/// </summary>
	private float pauseTime;

	/// <summary>
	/// Serialized by Unity, so the count shows in the inspector.
	/// </summary>
	[SerializeField]
	private int _deflateTyreCount = 0;						// Track the number of times the tyre is deflated.

	private int _pathTaken = 0;								// Track Ending path value.
	#endregion

	#region Cleanup
	/// <summary>
	/// Sets up references and handlers once, then hands over to the Begin coroutine.
	/// </summary>
	void Start()
	{
		// Loads the puzzle scene alongside this one; StartUnlatchPuzzle later finds its root by
		// the PuzzleContainer tag.
		Application.LoadLevelAdditive("Puzzle6");						// import puzzle into scene
		AudioController.PlayMusic("SA_Background");

		// Example: with the birdhouse at x = 1000, Cream stands at 972 and Chicky at 1025, 53
		// apart. The birdhouse tap allows 5 more (58) to walk them together, and the arrival check
		// allows 10 more (63).
		CREAM_BIRDPOINT = birdhouse.transform.position.x - DIFF_CREAM_BIRDHOUSE;
		CHICKY_BIRDPOINT = birdhouse.transform.position.x + DIFF_CHICKY_BIRDHOUSE;

		chickyMvmnt = chicky.GetComponent<Movement>();	
		creamMvmnt = cream.GetComponent<Movement>();

		farmerOriAnim = farmer.GetComponent<GAFMovieClip>();
		farmerSubAnim = farmerSub.GetComponent<GAFMovieClip>();
		// The original farmer starts as the active clip; SwitchFarmer swaps in the substitute for
		// the behind-truck routine.
		farmerAnim = farmerOriAnim;

		birdOriPos = bluebird.transform.position;
		bluebirdAnim = bluebird.GetComponent<tk2dSpriteAnimator>();	
		bluebirdSubAnim = bluebirdSub.GetComponent<tk2dSpriteAnimator>();

		tubeAnim = tube.GetComponent<GAFMovieClip>();
		birdhouseAnim = birdhouseGAF.GetComponent<GAFMovieClip>();

		// The tube clip calls TyreFlates at that frame, which plays the pump animation on the
		// front tyre.
		tubeAnim.addTrigger(TyreFlates, 39);

		// The front tyre's animation events tilt the truck head through TruckHeadShiftUpwards.
		truckFrontTyre.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = TruckHeadShiftUpwards;

		optMenu = FindObjectOfType<OptionMenu>();
		if (optMenu != null)
		{
			// Removing before adding leaves at most one subscription of this handler; OnDestroy
			// and TheEnd remove it again.
			optMenu.OnPause -= OnPause;
			optMenu.OnPause += OnPause;
		}

		// The shade object is picked by name from the tagged objects; every ShadeFader tween in
		// the scene targets it.
		GameObject[] objectsToBeUpdated = GameObject.FindGameObjectsWithTag("ToBeChanged");
		foreach (GameObject temp in objectsToBeUpdated)
		{
			if (temp.name.Equals(SHADER))
			{
				shader = temp;
				break;
			}
		}

        RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);      // Only for Scene 7 and 8

		StartCoroutine(Begin());
	}

	/// <summary>
	/// Waits one second, starts the farmer's pump loop and plays the entrance. Each event handler
	/// on Cream's clip replaces itself with the next: her first event reveals the manhole and her
	/// second starts Chicky's entrance. Input and camera tracking come back only when Chicky's clip
	/// completes.
	/// </summary>
	private IEnumerator Begin()
	{
		yield return new WaitForSeconds(1f);

		LoopFarmerPumping();

		AudioController.Play("S8_OpeningManhole", 1f, 0.5f);
		AudioController.Play("S8_CreamExitManhole", 1f, 2.3f);

		creamAnim.Play("EnterChapter5");
		creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
		{
			manhole.renderer.enabled = true;
			creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator j, tk2dSpriteAnimationClip p, int r)
			{
				chickyAnim.Play("EnterChapter5");
				chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int g)
				{
					chickyAnim.AnimationEventTriggered = null;
					AudioController.Play("S8_ChickyWalk", 0.8f);
				};
				chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator h, tk2dSpriteAnimationClip i)
				{
					Camera.main.GetComponent<CameraTracker>().enabled = true;
					AudioController.Stop("S8_ChickyWalk");
					ReinstateWithCheck();

					FindObjectOfType<LookAtActiveChar>().EnablePassivePlayerDirectionCheck(true);						// Enable flip function ONLY during S8

					chickyAnim.AnimationCompleted = null;
				};
				creamAnim.AnimationEventTriggered = null;
			};
		};
	}

	/// <summary>
	/// Runs at most one of the queued tap, climb-on-Cream and birdhouse actions per frame, in that
	/// priority, and each waits until walking has stopped. The return-under-truck check runs
	/// independently of them.
	/// </summary>
	void LateUpdate()
	{
		if (_queueIsPresent)
		{
			if (!movement.IsWalking())
			{
				_queueIsPresent = false;
				ExecuteQueue(_interactionQueue);
			}
		}
		else if (_climbOnCreamTrigger)
		{
			if (!movement.IsWalking())
			{
				ChickyGetsReadyToClimbOnCream();
			}
		}
		else if (_goToBirdhouseTogether && !chickyMvmnt.IsWalking() && !creamMvmnt.IsWalking())
		{
			InteractWithBirdHouse();
		}

		// Set by ReturnChickyToUnderTheTruck. If Cream is being played, Chicky's Movement is
		// switched off instead of input being reinstated.
		if (_reinstateWhenIdle && !chickyMvmnt.IsWalking())
		{
			if (player == chicky)
			{
				ReinstateWithCheck();
			}
			else
			{
				chickyMvmnt.enabled = false;
			}
			_reinstateWhenIdle = false;
			truckInputBlocker.GetComponent<BoxCollider2D>().enabled = false;
		}
	}
	#endregion

	#region On Click Handler
	public override void Tap(GameObject source)
	{
		// Input and UI are taken away before anything else, and each action chain gives them back
		// at its end through a Reinstate call.
		blocker.BlockAllInput();
		UI_Handler.SetVisible(false);
		HideFloorButtonsOnLevel(movement.GetFloorLevel());

		if (source == _button1)			// Birdhouse
		{
			// Both walk only if they already stand within 58 units of each other (53 between the
			// points plus 5). Otherwise only the current player walks to its own point, and the
			// arrival check decides whether they count as together.
			if (BothAreTogether(CHICKY_BIRDPOINT - CREAM_BIRDPOINT + 5f))
			{
				MoveCharacterTo(chicky, CHICKY_BIRDPOINT);
				MoveCharacterTo(cream, CREAM_BIRDPOINT);
				// Both Movement components are enabled so the passive character walks too.
				chickyMvmnt.enabled = true;
				creamMvmnt.enabled = true;
			}
			else
			{
				if (player == chicky)
					MovePlayerTo(CHICKY_BIRDPOINT);
				else
					MovePlayerTo(CREAM_BIRDPOINT);
			}
			// Set in both cases; LateUpdate waits until both characters have stopped.
			_goToBirdhouseTogether = true;
		}
		else if (source == _button4)	// Climb onto cream from truck
		{
			// The tolerance is 25 between the truck points plus 5, so 30. When they are further
			// apart, only Chicky walks, whichever character is being played.
			if (BothAreTogether(CHICKY_TRUCKPOINT - CREAM_TRUCKPOINT + 5f))				// Ensure this point is always greater than 25f
			{
				MoveCharacterTo(chicky, CHICKY_TRUCKPOINT);
				MoveCharacterTo(cream, CREAM_TRUCKPOINT);
			}
			else
			{
				MoveCharacterTo(chicky, CHICKY_TRUCKPOINT);
			}			
			_climbOnCreamTrigger = true;
		}
		else
		{
			// For these buttons the character acts where it stands. Any other source makes the
			// player walk to its x, unless the current walk destination is already within 10 units
			// of it.
			if (source != _button2		// When Chicky taps on other buttons
				&& source != _button3
				&& source != _button6
				&& source != _button7
				&& source != _button8
				&& source != _button9
				&& source != _button10
				&& source != _button11
				&& source != _button12
				&& !TheseTwoAreNear(movement.GetDestination(), source, 10f)
				)
			{
				MovePlayerTo(source.transform.position.x);
			}

			// ExecuteQueue runs the source from LateUpdate once walking stops, even when no walk
			// was started.
			_queueIsPresent = true;
			_interactionQueue = source;
		}
	}	

	/// <summary>
	/// Dispatches a queued button after walking stops. _button1 and _button4 never arrive here, and
	/// any source without a branch does nothing.
	/// </summary>
	private void ExecuteQueue(GameObject source)
	{
		if (source == _button2)				// Unplug the tube
		{
			_button2.GetComponent<HitButton>().SetCondition(false);						// To prevent Chicky from clicking this button from afar and teleporting himself to underneath the truck.
			ChickyGetsReadyToPullTube();
		}
		else if (source == _button3)		// Unlatch the truck
		{
			// At the latch, Chicky uses a tool only while standing on Cream and otherwise tries to
			// jump from the ground; Cream only plays a look clip.
			if (player == chicky)
			{
				if (_chickyIsOnCream)
					ChickyUsesTool();
				else
					ReachLatchFromGround();
			}
			else
			{
				CreamLooksAtLatch();
			}			
		}
		else if (source == _button5)		// Climb down from cream
		{
			ChickyClimbsDownFromCream();
		}
		else if (source == _button6)		// Jump into truck
		{
			ChickyJumpsOnTruck();
		}
		else if (source == _button7)		// Open toolbox
		{
			OpenToolbox();
		}
		else if (source == _button8)		// Start unlatch puzzle
		{
			StartUnlatchPuzzle();
		}
		else if (source == _button9)		// Cram shakes birdhouse
		{
			CreamShakesBirdhouse();
		}
		else if (source == _button10)		// Cram returns to truck
		{
			CreamGoesBackToRoad(true);
		}
		else if (source == _button11)		// Cram steals key from farmer
		{
			CreamStealsKeyFromFarmer();
		}
		else if (source == _button12)		// Cram unlocks cage
		{
			UnlockCage();
		}
	}
	#endregion	

	#region UnlatchWithLockpick
	/// <summary>
	/// Shades the scene to half alpha, turns off the scene colliders listed for the puzzle and
	/// lifts the input block for the puzzle's own taps. It then resets and starts Puzzle6 and
	/// switches to the puzzle camera.
	/// </summary>
	private void StartUnlatchPuzzle()
	{
		ActivatePuzzle();
		LeanTween.value(shader, ShadeFader, 0f, 0.5f, 0.5f);

		disableWhenPuzzle1.GetComponent<BoxCollider2D>().enabled = false;
		disableWhenPuzzle2.GetComponent<BoxCollider2D>().enabled = false;
		disableWhenPuzzle3.GetComponent<BoxCollider2D>().enabled = false;
		disableWhenPuzzle4.SetActive(false);

		blocker.Unblock();

		unlatchPuzzle = GameObject.FindGameObjectWithTag("PuzzleContainer");
		unlatchPuzzle.GetComponentInChildren<Puzzle6>().Reset();
		unlatchPuzzle.GetComponentInChildren<Puzzle6>().Begin();

		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToPuzzleCamera();
	}

	/// <summary>
	/// Switches back to the scene camera. A success stops the puzzle's intervals, destroys its
	/// container and plays the lock-pick ending. A failure fades the shade out, then sends the
	/// farmer behind the truck and turns the scene colliders back on.
	/// </summary>
	public void SetUnlatchPuzzleOutcome(bool success)
	{
		DeactivatePuzzle();
		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToSceneCamera();

		// A shade tween still running from StartUnlatchPuzzle is cancelled so it cannot fight the
		// fade that follows.
		if (LeanTween.isTweening(shader))
		{
			LeanTween.cancel(shader);
		}

		if (success)
		{
			puzzleScript = FindObjectOfType<Puzzle6>();
			puzzleScript.StopIntervals();

			Destroy(unlatchPuzzle);

			if (_puzzleFirstTry)
			{
				// _puzzleFirstTry is still true only if no earlier attempt failed.
				settings.RewardAchievement("ACH5_04");
			}

			// Recorded before UpdateAchievementCriteria so its both-endings check already sees
			// this ending.
			PlayerPrefs.SetInt("Chapter5_Ending1", 1);
			UpdateAchievementCriteria(gameObject);

			// Starts from 0.5 because the puzzle left the shade at half alpha.
			PlayEnding(0.5f);
		}
		else
		{
			LeanTween.value(shader, ShadeFader, 0.5f, 0f, 0.5f).onComplete = delegate()
			{
				FarmerWalksBehindTruck();
				_puzzleFirstTry = false;

				disableWhenPuzzle1.GetComponent<BoxCollider2D>().enabled = true;
				disableWhenPuzzle2.GetComponent<BoxCollider2D>().enabled = true;
				disableWhenPuzzle3.GetComponent<BoxCollider2D>().enabled = true;
				disableWhenPuzzle4.SetActive(true);
			};
		}
	}
	#endregion

	#region Birdhouse
	/// <summary>
	/// Clears the LateUpdate flag first so this runs once. The character held in movement and anim
	/// is then turned to face right before the birdhouse clip is chosen.
	/// </summary>
	private void InteractWithBirdHouse()
	{
		_goToBirdhouseTogether = false;
		if(!movement.IsFacingRight())
		{
			movement.FlipSprite(false);
			anim.Play("TurnRight");
			anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
			{
				anim.AnimationCompleted = null;
				DecideAnimationForBirdhouseInteraction();
			};
		}
		else
		{
			DecideAnimationForBirdhouseInteraction();
		}
	}

	private void DecideAnimationForBirdhouseInteraction()
	{
		// Apart (more than 63 units): while the farmer has the key, either character just plays
		// the do-nothing clip; after the key is stolen, Cream alone starts watching the birdhouse.
		// Together, the other character is turned right if needed and both climb.
		if(!BothAreTogether(CHICKY_BIRDPOINT - CREAM_BIRDPOINT + 10f))
		{
			if (_farmerHasKey)
			{
				anim.Play("BirdhouseDoNothing");
				if (anim == chickyAnim)
				{
					AudioController.Play("S8_ChickyWalk");
					anim.AnimationEventTriggered = ChickyTriggerBirdhouseDoNothing;
				}
				else
				{
					anim.AnimationEventTriggered = CreamTriggerBirdhouseDoNothing;
				}				
				anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
				{
					ReinstateWithCheck();
					anim.AnimationCompleted = null;
				};
			}
			else
			{
				if (anim == creamAnim)
				{
					creamAnim.Play("BirdhouseLookAtBirdhouse");
					// Cream is held still while watching; CreamGoesBackToRoad lets her move again.
					creamMvmnt.SetCanMove(false);
					creamAnim.AnimationEventTriggered = CreamTriggerLookAtBirdhouse;
					creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
					{
						creamAnim.AnimationCompleted = null;
						AudioController.Stop("S8_ChickyWalksOnGrass", 0.4f);

						// While she watches, the birdhouse button is swapped for the shake and
						// stop buttons.
						_button1.GetComponent<HitButton>().SetCondition(false);
						_button9.GetComponent<HitButton>().SetCondition(true);
						_button10.GetComponent<HitButton>().SetCondition(true);
						ReinstateNoHandler();
					};
				}
				else
				{
					anim.Play("BirdhouseDoNothing");
					anim.AnimationEventTriggered = ChickyTriggerBirdhouseDoNothing;
					anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
					{
						ReinstateWithCheck();
						anim.AnimationCompleted = null;
					};
					AudioController.Play("S8_ChickyWalk");
				}
			}
		}
		else
		{
			// The passive character is the one not being played, and it is turned only when it
			// faces left.
			Movement passiveMovement = null;
			tk2dSpriteAnimator passiveAnim = null;
			bool gotPassive = false;
			if (player == chicky && !cream.GetComponent<Movement>().IsFacingRight())		// Chicky is original player
			{
				passiveMovement = cream.GetComponent<Movement>();
				passiveAnim = creamAnim;
				gotPassive = true;
			}
			else if (player == cream && !chicky.GetComponent<Movement>().IsFacingRight())		// Cream is original player
			{
				passiveMovement = chicky.GetComponent<Movement>();
				passiveAnim = chickyAnim;
				gotPassive = true;
			}

			if (gotPassive)
			{
				passiveMovement.FlipSprite(false);
				passiveAnim.Play("TurnRight");
				passiveAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
				{
					passiveAnim.AnimationCompleted = null;
					ClimbUpTheBirdhouse();
				};
			}
			else
			{
				ClimbUpTheBirdhouse();
			}
		}
	}

	/// <summary>
	/// Freezes both characters for the climb. Before the key is stolen, Chicky climbs and a camera
	/// pan follows. Afterwards the bar starts the rod clip, which ChickyTriggerUseRod carries on;
	/// any other tool ends in a cannot-reach scene on chickySub2 before both climb down.
	/// </summary>
	private void ClimbUpTheBirdhouse()
	{
		chickyMvmnt.SetCanMove(false);
		creamMvmnt.SetCanMove(false);

		creamAnim.Play("BirdhouseClimb");
		creamAnim.AnimationEventTriggered = CreamTriggerClimbBirdhouse;

		if (!_canNowClimbBirdhouse)
		{
			chickyAnim.Play("BirdhouseClimb");
			AudioController.Play("S8_ChickyWalk");
			chickyAnim.AnimationEventTriggered = ChickyTriggerClimbBirdhouse;
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
			{
				chickyAnim.AnimationCompleted = null;

				// Cream goes back to truck
				PanCameraToShowTruckload();
			};
		}
		else
		{
			if (currentTool == TOOLTYPE_BAR)
			{
				chickyAnim.Play("BirdhouseUseRod");
				chickyAnim.AnimationEventTriggered = ChickyTriggerUseRod;
			}
			else
			{
				chickyAnim.Play("BirdhouseCannotReach");
				chickyAnim.AnimationEventTriggered = ChickyTriggerBirdhouseCannotReach;				
				chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
				{
					chickyAnim.AnimationCompleted = null;

					// Impromptu cutscene
					chicky.renderer.enabled = false;
					chickySub2.renderer.enabled = true;

					tk2dSpriteAnimator chickySub2Anim = chickySub2.GetComponent<tk2dSpriteAnimator>();
					chickySub2Anim.Play("BirdhouseCannotReachForSub");
					chickySub2Anim.AnimationEventTriggered = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d, int e)
					{
						// One handler serves all three events of this clip, keyed on the frame's
						// eventInt. It is cleared after the last one.
						tk2dSpriteAnimationFrame frame = chickySub2Anim.CurrentClip.GetFrame(chickySub2Anim.CurrentFrame);
						switch (frame.eventInt)
						{
							case 0:
								AudioController.Play("S8_ChickyBirdhouseCannotReach");
								break;
							case 1:
								AudioController.Stop("S8_ChickyBirdhouseCannotReach", 0.3f);
								break;
							case 2:
								AudioController.Play("S8_ChickyBirdhouseCannotReach", 1f, 0f, 1.4f);
								chickySub2Anim.AnimationEventTriggered = null;
								break;
						}
					};
					chickySub2Anim.AnimationCompleted = delegate(tk2dSpriteAnimator p, tk2dSpriteAnimationClip q)
					{
						chicky.renderer.enabled = true;
						chickySub2.renderer.enabled = false;

						// Post-cutscene; Chicky climb down from birdhouse, cream goes back to truck.
						ChickyClimbDownFromBirdhouse();						

						creamAnim.Play("BirdhouseClimbDown");
						creamAnim.AnimationEventTriggered = CreamTriggerClimbDown;
						creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator r, tk2dSpriteAnimationClip s)
						{
							chickyMvmnt.SetCanMove(true);
							creamMvmnt.SetCanMove(true);
							ReinstateWithCheck();
							creamAnim.AnimationCompleted = null;
						};
						
						chickySub2Anim.AnimationCompleted = null;
					};
				};
			}
		}
	}

	/// <summary>
	/// Turns off camera tracking and tweens the camera to x 607 over 1.5 s. After a 0.3 s pause,
	/// the truck side and back door fade out over 0.7 s, stay hidden 2 s and fade back over 0.7 s,
	/// finishing 3.7 s after arrival. The pan back starts at 2 + 0.7 + 1 + 0.5 = 4.2 s, together
	/// with the climb down, and tracking resumes when it ends.
	/// </summary>
	private void PanCameraToShowTruckload()
	{
		CustomLogger.Log("Pan");
		GameObject camera = Camera.main.gameObject;
		CameraTracker tracker = camera.GetComponent<CameraTracker>();
		// Saved before the tracker is disabled, so the pan returns to the view the player had.
		float originalPos = camera.transform.position.x;
		tracker.enabled = false;
		CustomLogger.Log("Tracker disabled.");

		float showCageDelay = 2f; float cameraPauseDelay = 0.3f; float tweenDuration = 0.7f;
		LeanTween.moveX(camera, 607f, 1.5f).setEase(LeanTweenType.easeInOutQuad).onComplete = delegate()
		{
			LeanTween.value(truckSide, AlphaTruckSide, 1f, 0f, tweenDuration).setDelay(cameraPauseDelay).onComplete = delegate()
			{
				LeanTween.value(truckSide, AlphaTruckSide, 0f, 1f, tweenDuration).setDelay(showCageDelay);
			};
			LeanTween.value(truckBackdoor, AlphaTruckBackdoor, 1f, 0f, tweenDuration).setDelay(cameraPauseDelay).onComplete = delegate()
			{
				LeanTween.value(truckBackdoor, AlphaTruckBackdoor, 0f, 1f, tweenDuration).setDelay(showCageDelay);
			};

			float delayCameraPanBack = showCageDelay + tweenDuration + 1f;
			LeanTween.delayedCall(delayCameraPanBack + 0.5f, delegate()
			{
				LeanTween.moveX(camera, originalPos, 1.5f).setEase(LeanTweenType.easeInOutQuad).onComplete = delegate()
				{
					tracker.enabled = true;
				};

				ClimbDownTheBirdhouse();
			});
		};
	}

	/// <summary>
	/// Pans to x 607 over 1 s, holds 3 s and pans back over 1 s; only then does it re-enable
	/// tracking and give input back. The unplug-success branch in ChickyPullTube depends on this to
	/// return input.
	/// </summary>
	private void PanCameraToShowFarmer()
	{
		GameObject camera = Camera.main.gameObject;
		CameraTracker tracker = camera.GetComponent<CameraTracker>();
		float originalPos = camera.transform.position.x;
		tracker.enabled = false;

		LeanTween.moveX(camera, 607f, 1f).setEase(LeanTweenType.easeInOutQuad).onComplete = delegate()
		{
			LeanTween.moveX(camera, originalPos, 1f).setEase(LeanTweenType.easeInOutQuad).setDelay(3f).onComplete = delegate()
			{
				tracker.enabled = true;
				ReinstateWithCheck();
			};
		};		
	}

	/// <summary>
	/// Both climb down at once; Cream's clip completing is what frees both characters and returns
	/// input.
	/// </summary>
	private void ClimbDownTheBirdhouse()
	{
		ChickyClimbDownFromBirdhouse();

		creamAnim.Play("BirdhouseClimbDown");
		creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			chickyMvmnt.SetCanMove(true);
			creamMvmnt.SetCanMove(true);
			ReinstateWithCheck();
			creamAnim.AnimationCompleted = null;
		};
	}
	#endregion

	#region Tube Interactions
	/// <summary>
	/// Calls the named method through SendMessage, so the name must match a method on this
	/// GameObject. When a turn is needed, the call waits for chickyAnim's TurnRight clip to finish.
	/// </summary>
	private void TurnRightAndInvoke(string nextInvoke)
	{
		if (!movement.IsFacingRight())
		{
			movement.FlipSprite(false);
			chickyAnim.Play("TurnRight");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				chickyAnim.AnimationCompleted = null;
				SendMessage(nextInvoke);
			};
		}
		else
		{
			SendMessage(nextInvoke);
		}
	}
	/// <summary>
	/// The tube is pulled facing left: a right-facing Chicky plays TurnLeft first, otherwise the
	/// pull starts at once.
	/// </summary>
	private void ChickyGetsReadyToPullTube()
	{
		if (chickyMvmnt.IsFacingRight())
		{
			chickyAnim.Play("TurnLeft");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
			{
				ChickyPullTube();
				chickyAnim.AnimationCompleted = null;
			};
		}
		else
		{
			chickyMvmnt.FlipSprite(false);
			ChickyPullTube();
		}
	}
	
	/// <summary>
	/// The clip's events, told apart by eventInt, raise Chicky's sorting order, start the
	/// struggling sound and then decide the outcome.
	/// </summary>
	private void ChickyPullTube()
	{
		chickyAnim.Play("UnderTruckUnplug");
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
		{
			switch(chickyAnim.CurrentClip.GetFrame(chickyAnim.CurrentFrame).eventInt)
			{
				case 0:
					chicky.GetComponent<tk2dSprite>().SortingOrder = 7;
					break;

				case 1:
					AudioController.Play("S8_ChickyTriesToPullTube");
					break;

				case 2:
					// With the farmer behind the truck, the unplug succeeds on the spot: he
					// notices, the camera pans to him, and his feed-loop handler is removed so it
					// no longer restarts feeding. Otherwise only _tyreIsFlat is set, and Chicky
					// keeps struggling until UnplugPumpTube plays the success when the pump cycle
					// ends.
					if (_farmerBehindTruck)
					{
						FarmerNoticeTyreDeflating();
						PanCameraToShowFarmer();

						airLeak.GetComponent<tk2dSpriteAnimator>().Play("S8_TyreAirLeak");
						AudioController.Stop("S8_ChickyTriesToPullTube", 0.3f);
						AudioController.Play("S8_ChickyUnplugsTube");

						chickyAnim.Play("UnderTruckUnplugSuccess");
						chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e)
						{
							chicky.GetComponent<tk2dSprite>().SortingOrder = 5;
							chickyAnim.AnimationCompleted = null;
						};
						_button2.GetComponent<HitButton>().SetCondition(false);

						farmerAnim.on_stop_play -= EnableFarmerFeedCowLoop;
					}
					else
					{
						_tyreIsFlat = true;
					}

					// Both outcomes count toward the deflate achievement, which is checked on each
					// increment.
					_deflateTyreCount++;
					UpdateAchievementCriteria(gameObject);

					// Cleared after the deciding event, so later events in the clip do nothing
					// here.
					chickyAnim.AnimationEventTriggered = null;
					break;
			}
		};
	}

	/// <summary>
	/// The turn's completion handler is not cleared here because PlayBehindTruckTryJump replaces
	/// it.
	/// </summary>
	private void ReachLatchFromGround()
	{
		if(!movement.IsFacingRight())
		{
			movement.FlipSprite(false);
			chickyAnim.Play("TurnRight");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				PlayBehindTruckTryJump();
			};
		}
		else
		{
			PlayBehindTruckTryJump();
		}
	}

	private void CreamLooksAtLatch()
	{
		creamAnim.Play("BehindTruckLookFront");
		creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			ReinstateWithCheck();
			creamAnim.AnimationCompleted = null;
		};
	}

	private void PlayBehindTruckTryJump()
	{
		chickyAnim.Play("BehindTruckTryJump");
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
		{
			chickyAnim.AnimationEventTriggered = null;
			// The jump sound starts only if it is not already playing, so repeated taps do not
			// stack it.
			if (!AudioController.IsPlaying("S8_ChickyTriesToJump"))
			{
				AudioController.Play("S8_ChickyTriesToJump", settings.GetSFXMaxVolume());
			}
		};

		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			ReinstateWithCheck();
			chickyAnim.AnimationCompleted = null;
		};
	}

	private void ChickyGetsReadyToClimbOnCream()
	{
		// Clears the LateUpdate flag first so the climb starts once.
		_climbOnCreamTrigger = false;

		TurnRightAndInvoke("ChickyClimbsUpOnCream");
	}
	/// <summary>
	/// Cream stands first; Chicky's climb then plays alongside Cream's being-climbed clip, and on
	/// completion the climb-down button replaces climb-up. If both latches are already open, the
	/// truck parts fade out, the back door's sorting order is raised above the back tyre's, and the
	/// jump button opens.
	/// </summary>
	private void ChickyClimbsUpOnCream()
	{
		_chickyIsOnCream = true;

		creamAnim.Play("StandUp");
		creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			creamAnim.AnimationCompleted = null;

			AudioController.Play("S8_ChickyClimbOnCream");

			chickyAnim.Play("BehindTruckClimbUp");
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d)
			{
				chickyMvmnt.EnableSpecialTrigger();

				_button4.GetComponent<HitButton>().SetCondition(false);
				_button5.GetComponent<HitButton>().SetCondition(true);
				if (TruckDoorIsUnlatched())
				{
					// Only parts that are not yet transparent are faded; a 1-to-0 tween on a
					// hidden part would flash it back in.
					if(truckBackdoor.GetComponent<tk2dSprite>().color.a != 0)
					{
					LeanTween.value(truckBackdoor,AlphaTruckBackdoor,1f, 0f, 0.7f);
           			}
					if(truckSide.GetComponent<tk2dSprite>().color.a != 0)
					{
					LeanTween.value(truckSide, AlphaTruckSide, 1f, 0f, 0.7f);
					}
					truckBackdoor.GetComponent<tk2dSprite>().SortingOrder = 7;
					truckBackTyre.GetComponent<tk2dSprite>().SortingOrder = 4;
					_button6.GetComponent<HitButton>().SetCondition(true);
				}
				ReinstateNoHandler();
				chickyAnim.AnimationCompleted = null;               
			};
			creamAnim.Play("BehindTruckBeingClimbedUp");
		};
	}

	/// <summary>
	/// Undoes the climb: only the climb-up button stays open, Cream sits, and the back tyre returns
	/// to sorting order 6.
	/// </summary>
	private void ChickyClimbsDownFromCream()
	{
		_chickyIsOnCream = false;

		AudioController.Play("S8_ChickyClimbOnCream", 1f, 0.5f);

		chickyAnim.Play("BehindTruckClimbDown");
		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			chickyMvmnt.DisableSpecialTrigger();

			_button4.GetComponent<HitButton>().SetCondition(true);
			_button5.GetComponent<HitButton>().SetCondition(false);
			_button6.GetComponent<HitButton>().SetCondition(false);
			creamAnim.Play("SitDown");
			truckBackTyre.GetComponent<tk2dSprite>().SortingOrder = 6;
			ReinstateWithCheck();
			chickyAnim.AnimationCompleted = null;
		};
		creamAnim.Play("BehindTruckBeingClimbedDown");
	}

	/// <summary>
	/// With a tool, a story bubble on chickyStorySub shows the result. TOP and BTM each open their
	/// own latch once, picking a clip by whether the other latch is already open, and using one
	/// again shows an already-used clip. The bar, hammer and wrench pick a fail clip by which latch
	/// is open, checking the top first. Without a tool Chicky only reaches for the latch.
	/// </summary>
	private void ChickyUsesTool()
	{
		if (_chickyHasTool)
		{
			ShowStoryBubbleUntouchBGM(0.3f);
			LeanTween.scale(chickyStorySub.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(0.3f);
			storySubMask.SetActive(true);
			
			if (currentTool == TOOLTYPE_TOP)
			{
				AudioController.Play("S8_CorrectTool");
				if (!_topLatchDone)
				{
					_topLatchDone = true;
					if (!_btmLatchDone)
					{
						chickyStorySub.setSequence("Unlock2", false);
					}
					else
					{
						chickyStorySub.setSequence("Unlock2_2", false);
					}
				}
				else
				{
					chickyStorySub.setSequence("AlreadyUsed2", false);
				}
			}
			else if (currentTool == TOOLTYPE_BTM)
			{
				AudioController.Play("S8_CorrectTool");
				if (!_btmLatchDone)
				{
					_btmLatchDone = true;
					if (!_topLatchDone)
					{
						chickyStorySub.setSequence("Unlock1", false);
					}
					else
					{
						chickyStorySub.setSequence("Unlock1_2", false);
					}
				}
				else
				{
					chickyStorySub.setSequence("AlreadyUsed3", false);
				}
			}
			else
			{
				AudioController.Play("S8_IncorrectTool");
				switch (currentTool)
				{
					case TOOLTYPE_BAR:
						if (_topLatchDone)
						{
							chickyStorySub.setSequence("Fail_Stick2", false);
						}
						else if (_btmLatchDone)
						{
							chickyStorySub.setSequence("Fail_Stick3", false);
						}
						else
						{
							chickyStorySub.setSequence("Fail_Stick1", false);
						}
						break;

					case TOOLTYPE_HAMMER:
						if (_topLatchDone)
						{
							chickyStorySub.setSequence("Fail_Hammer2", false);
						}
						else if (_btmLatchDone)
						{
							chickyStorySub.setSequence("Fail_Hammer3", false);
						}
						else
						{
							chickyStorySub.setSequence("Fail_Hammer1", false);
						}
						break;

					case TOOLTYPE_WRENCH:
						if (_topLatchDone)
						{
							chickyStorySub.setSequence("Fail_Wrench2", false);
						}
						else if (_btmLatchDone)
						{
							chickyStorySub.setSequence("Fail_Wrench3", false);
						}
						else
						{
							chickyStorySub.setSequence("Fail_Wrench1", false);
						}
						break;
				}
			}

			// CloseStoryBubbleSub runs when the bubble clip stops, removes itself and goes on to
			// the unlatch check.
			chickyStorySub.on_stop_play += CloseStoryBubbleSub;
			// Going to the start frame makes the newly set sequence play from its beginning.
			chickyStorySub.gotoAndStop(chickyStorySub.currentSequence.startFrame);
			chickyStorySub.play();

			chickyAnim.Play("BehindTruckUseTool");
			chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
			{
				chickyAnim.AnimationEventTriggered = null;

				AudioController.Play("S8_UnlockingLatch");
			};
		}
		else
		{
			chickyAnim.Play("BehindTruckCannotReach");
			chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
			{
				chickyAnim.AnimationEventTriggered = null;

				AudioController.Play("S8_ChickyReachesLatch");
			};	
			chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
			{
				ReinstateNoHandler();
				chickyAnim.AnimationCompleted = null;
			};
		}
	}

	/// <summary>
	/// Reached from CloseStoryBubbleSub once both latches are done. After the door clip, the truck
	/// side and back door fade out over 0.7 s; only then does the latch button close, the jump
	/// button open and input return.
	/// </summary>
	private void TruckDoorUnlatch()
	{
		tk2dSpriteAnimator bDoor = truckBackdoor.GetComponent<tk2dSpriteAnimator>();
		truckLatch.renderer.enabled = false;
		truckBackdoor.GetComponent<tk2dSprite>().SortingOrder = 7;
		truckBackTyre.GetComponent<tk2dSprite>().SortingOrder = 4;
		bDoor.Play("S8_TruckDoorUnlocked");
		AudioController.Play("S8_TruckDoorOpens");

		bDoor.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			LeanTween.value(truckBackdoor, AlphaTruckBackdoor, 1f, 0f, 0.7f);
			LeanTween.value(truckSide, AlphaTruckSide, 1f, 0f, 0.7f).onComplete = delegate()
			{
				_button3.GetComponent<HitButton>().SetCondition(false);
				_button6.GetComponent<HitButton>().SetCondition(true);
				ReinstateNoHandler();
			};
			
			bDoor.AnimationCompleted = null;
		};		
	}

	/// <summary>
	/// On landing, the climb-down and jump buttons close. With the key Chicky is offered the
	/// unlock-cage button, otherwise the lock-picking puzzle button.
	/// </summary>
	private void ChickyJumpsOnTruck()
	{		
		creamAnim.Play("BehindTruckLookUp");
		chickyAnim.Play("BehindTruckJumpOnTruck");
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
		{
			AudioController.Play("S8_ChickyJumpsOnTruck");
			chickyAnim.AnimationEventTriggered = null;
		};
		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			_button5.GetComponent<HitButton>().SetCondition(false);
			_button6.GetComponent<HitButton>().SetCondition(false);

			if (_chickyHasKey)
			{
				_button8.GetComponent<HitButton>().SetCondition(false);
				_button12.GetComponent<HitButton>().SetCondition(true);
			}
			else
			{
				_button8.GetComponent<HitButton>().SetCondition(true);
			}

			ReinstateNoHandler();
			chickyAnim.AnimationCompleted = null;
		};
	}
	#endregion

	#region Farmer
	/// <summary>
	/// If chickySub3 is in its fight loop after the rod, the shake waits for that loop's next
	/// event, stops it on frame 0 and shakes with the key falling. Otherwise the shake runs at once
	/// without it.
	/// </summary>
	private void CreamShakesBirdhouse()
	{
		tk2dSpriteAnimator chickySubAnim = chickySub3.GetComponent<tk2dSpriteAnimator>();
		if (chickySubAnim.IsPlaying("BirdhouseFightLoop"))
		{
			chickySubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
			{
				chickySubAnim.AnimationEventTriggered = null;

				chickySubAnim.Stop();
				chickySubAnim.SetFrame(0);

				BirdhouseShakes(true);
			};
		}
		else
		{
			BirdhouseShakes(false);
		}
	}

	private void BirdhouseShakes(bool chickyGotKey)
	{
		// The birdhouse sequence depends on whether the rod step has completed it.
		if (_birdhouseComplete)
		{
			birdhouseAnim.setSequence("BirdHouse_Complete_shake", false);
		}
		else
		{
			birdhouseAnim.setSequence("BirdHouse_Incomplete_shake", false);
		}
		birdhouseAnim.gotoAndPlay(birdhouseAnim.currentSequence.startFrame);

		creamAnim.Play("BirdhouseShake");
		creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
		{
			AudioController.Play("S8_ChickyKicksBluebirdAway");
			creamAnim.AnimationEventTriggered = null;
		};

		AudioController.Play("S8_BirdhouseShake");
		// With the key, the shake button closes. After Cream's clip, the bluebird flies off from
		// its saved position, Cream goes back to the road without returning input, and chickySub3
		// plays the key scene.
		if (chickyGotKey)
		{
			_chickyHasKey = true;
			_button9.GetComponent<HitButton>().SetCondition(false);
			creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
			{
				creamAnim.AnimationCompleted = null;
				bluebird.transform.position = birdOriPos;
				bluebirdAnim.Play("S8_BluebirdFlyAway");
				bluebirdAnim.AnimationCompleted = delegate(tk2dSpriteAnimator p, tk2dSpriteAnimationClip r)
				{
					chickyAnim.AnimationEventTriggered = null;
					CreamGoesBackToRoad(false);

					tk2dSpriteAnimator chickySubAnim = chickySub3.GetComponent<tk2dSpriteAnimator>();
					chickySubAnim.AnimationEventTriggered = null;
					chickySub3.transform.localPosition = new Vector3(chickySub3.transform.position.x, -215f, chickySub3.transform.position.z);
					chickySubAnim.Play("BirdhouseGotKey");
					// Each event handler installs the next: first the key sound, then the landing
					// sound, then the sub's final position, after which events stop.
					chickySubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator s, tk2dSpriteAnimationClip t, int c)
					{
						AudioController.Play("S8_ChickyGetsTheKey");
						chickySubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator h, tk2dSpriteAnimationClip i, int j)
						{
							AudioController.Play("S8_ChickyLandsOnHay");
							chickySubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int g)
							{
								chickySub3.transform.localPosition = new Vector3(chickySub3.transform.position.x, -247f, chickySub3.transform.position.z);										// Hardcoded. Oh well.
								chickySubAnim.AnimationEventTriggered = null;
							};
						};
					};
					chickySubAnim.AnimationCompleted = delegate(tk2dSpriteAnimator x, tk2dSpriteAnimationClip y)
					{
						chickySubAnim.AnimationCompleted = null;
						
						// Chicky is moved to where the sub ended, takes the key as his tool with
						// its icon, is shown again in place of chickySub3, and both characters can
						// move.
						ForceShiftCharacterPosition(chicky, 415.5f);

						SetToolAs(TOOLTYPE_KEY);
						toolIcon.GetComponent<tk2dSprite>().SetSprite("ToolIcon_Key");
						// SetToolAs shows the icon only for the first tool, so it is scaled up
						// here again because the rod step shrank it.
						ScaleToolboxIcon(Vector2.one);

						chickySub3.renderer.enabled = false;
						chicky.renderer.enabled = true;

						chickyMvmnt.SetCanMove(true);
						creamMvmnt.SetCanMove(true);
						ReinstateWithCheck();
					};
				};
			};
		}
		else
		{
			// Without the key, the substitute bluebird plays its drop-key clip and input returns.
			bluebirdSubAnim.Play("S8_BluebirdDropKey");
			bluebirdSubAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
			{
				ReinstateNoHandler();
				bluebirdSubAnim.AnimationCompleted = null;
			};
		}
	}

	/// <summary>
	/// The birdhouse button comes back only while Chicky lacks the key. The caller decides whether
	/// input returns, since the key path returns it later itself.
	/// </summary>
	private void CreamGoesBackToRoad(bool reinstateWhenDone)
	{
		creamAnim.Play("BirdhouseStopLooking");
		creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			creamAnim.AnimationCompleted = null;
			creamMvmnt.SetCanMove(true);

			if (!_chickyHasKey)
			{
				_button1.GetComponent<HitButton>().SetCondition(true);
			}
			
			_button9.GetComponent<HitButton>().SetCondition(false);
			_button10.GetComponent<HitButton>().SetCondition(false);
			cream.GetComponent<Movement>().FlipSprite(false);
			creamAnim.Play("Idle");
			if (reinstateWhenDone)
			{
				ReinstateWithCheck();
			}
		};
	}

	/// <summary>
	/// Only starts the first steal clips and sets _creamIsStealingKey. The steal completes when the
	/// farmer's feed-cow cycle ends and EnableFarmerFeedCowLoop sees the flag, so input stays
	/// blocked until then.
	/// </summary>
	private void CreamStealsKeyFromFarmer()
	{
		bluebirdAnim.Play("S8_BluebirdStealKey");
		creamAnim.Play("StealKey1"); 

		_creamIsStealingKey = true;
		_button9.GetComponent<HitButton>().SetCondition(false);
		_button10.GetComponent<HitButton>().SetCondition(false);
		_button11.GetComponent<HitButton>().SetCondition(false);
	}
	private void CreamStealsKeyFromFarmerSuccessfully()
	{
		Transform birdTransform = bluebird.transform;
		birdTransform.position = new Vector3(birdTransform.position.x, 111f, birdTransform.position.z);			// Hardcoded position of bluebird when it hops onto the key. Oh well.
		bluebirdAnim.Play("S8_BluebirdStealKey2");
		AudioController.Play("S8_BluebirdSnatchesKey", 1f, 0.3f);
		AudioController.Play("S8_StealKey");
		creamAnim.Play("StealKey2");
		// When Cream's clip ends, the farmer loses the key, which switches every later farmer clip
		// to its _noKey version and sends the next birdhouse climb down the rod or cannot-reach
		// branch.
		creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			_farmerHasKey = false;
			_canNowClimbBirdhouse = true;
			ReinstateWithCheck();
			creamAnim.AnimationCompleted = null;
		};
	}

	/// <summary>
	/// Starts one pump cycle and re-arms its sound triggers 5 and 18 frames into the sequence.
	/// Their IDs are kept so ClearPumpTrigger removes them at the next sequence change; it
	/// unsubscribes itself, so each call adds one set of triggers and one cleanup.
	/// </summary>
	private void LoopFarmerPumping()
	{
		if (_farmerHasKey)
		{
			_clipName = "PumpLoop";
		}
		else
		{
			_clipName = "PumpLoop_noKey";
		}
		farmerAnim.setSequence(_clipName, false);
		farmerAnim.play();

		_pumpDownTrigger = farmerAnim.addTrigger(PumpGoesDownSFX, farmerAnim.currentSequence.startFrame + 5);		// S8_PumpAirDown
		_pumpUpTrigger = farmerAnim.addTrigger(PumpGoesUpSFX, farmerAnim.currentSequence.startFrame + 18);		// S8_PumpAirUp
		farmerAnim.on_sequence_change += ClearPumpTrigger;

		tubeAnim.setSequence("PumpLoop", false);
		tubeAnim.play();

		// Opening the tube button here lets Chicky pull it while the farmer pumps.
		_button2.GetComponent<HitButton>().SetCondition(true);

		// At each cycle end, EnableFarmerPumpingLoop decides whether to repeat, to walk behind the
		// truck or to react to the flat tyre.
		farmerAnim.on_stop_play += EnableFarmerPumpingLoop;
	}

	private void PumpGoesDownSFX(GAFMovieClip _Clip)
	{		
		// Farmer sounds go through the PlaySFX message on farmerReceiver rather than
		// AudioController directly.
		farmerReceiver.SendMessage("PlaySFX", "S8_PumpAirDown");
	}

	private void PumpGoesUpSFX(GAFMovieClip _Clip)
	{
		farmerReceiver.SendMessage("PlaySFX", "S8_PumpAirUp");
	}

	private void ClearPumpTrigger(GAFMovieClip _Clip)
	{
		_Clip.on_sequence_change -= ClearPumpTrigger;
		farmerAnim.removeTrigger(_pumpDownTrigger);
		farmerAnim.removeTrigger(_pumpUpTrigger);
	}
	
	private void EnableFarmerPumpingLoop(GAFMovieClip _Clip)
	{
		// A flat tyre wins over the puzzle flag; in both of those cases the handler removes itself
		// before the farmer's new routine starts.
		if (!_tyreIsFlat)
		{
			if (_puzzleTimeUp)
			{
				_puzzleTimeUp = false;
				farmerAnim.on_stop_play -= EnableFarmerPumpingLoop;
				FarmerWalksBehindTruck();
				return;
			}
			else
			{
				// Each clip restarts at its own sequence's first frame.
				farmerAnim.gotoAndPlay(farmerAnim.currentSequence.startFrame);
				tubeAnim.gotoAndPlay(tubeAnim.currentSequence.startFrame);
			}
		} 
		else
		{
			_tyreIsFlat = false;
			farmerAnim.on_stop_play -= EnableFarmerPumpingLoop;
			UnplugPumpTube();
		}
	}

	/// <summary>
	/// The farmer's reaction to a flat tyre: he notices (a sound trigger 24 frames in), the tube
	/// unplugs and air leaks. Chicky's success clip restores his sorting order of 5 and returns
	/// input, and the farmer's clip stopping leads to FarmerChecksOnTyre.
	/// </summary>
	private void UnplugPumpTube()
	{
		string clipToPlay = string.Empty;
		if (_farmerHasKey)
		{
			clipToPlay = "NoticeGasLeaking";
		}
		else
		{
			clipToPlay = "NoticeGasLeaking_noKey";
		}
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.addTrigger(FarmerNoticeGasLeakSFX, farmerAnim.currentSequence.startFrame + 24);
		farmerAnim.play();

		farmerAnim.on_stop_play += FarmerChecksOnTyre;

		tubeAnim.setSequence("Unplug", false);
		tubeAnim.play();

		airLeak.GetComponent<tk2dSpriteAnimator>().Play("S8_TyreAirLeak");
		AudioController.Stop("S8_ChickyTriesToPullTube", 0.3f);
		AudioController.Play("S8_ChickyUnplugsTube");

		chickyAnim.Play("UnderTruckUnplugSuccess");
		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			chicky.GetComponent<tk2dSprite>().SortingOrder = 5;
			ReinstateWithCheck();
			chickyAnim.AnimationCompleted = null;
		};
	}

	private void FarmerNoticeGasLeakSFX(GAFMovieClip _Clip)
	{
		farmerReceiver.SendMessage("PlaySFX", "S8_FarmerNoticeGasLeak1");
		farmerAnim.removeTrigger("S8_FarmerNoticeGasLeak1");
	}

	/// <summary>
	/// Second stage of the flat-tyre routine, followed by thinking, plugging the tube in, getting
	/// the pump and pumping again. Each stage removes its own handler before adding the next, so
	/// one clip stop advances exactly one stage.
	/// </summary>
	private void FarmerChecksOnTyre(GAFMovieClip _Clip)
	{
		farmerAnim.on_stop_play -= FarmerChecksOnTyre;

		string clipToPlay = string.Empty;

		pumpSubR.SetActive(true);

		chickyMvmnt.SetClampType(ClampType.Override);

		if (_farmerHasKey)
		{
			clipToPlay = "CheckTyre";
		}
		else
		{
			clipToPlay = "CheckTyre_noKey";
		}
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.play();

		AudioController.Play("S8_FarmerWalksToTyre");

		tubeAnim.setSequence("PickUp", false);
		tubeAnim.play();

		farmerAnim.on_stop_play += FarmerThinking;
	}

	private void FarmerThinking(GAFMovieClip _Clip)
	{
		farmerAnim.on_stop_play -= FarmerThinking;

		string clipToPlay = string.Empty;
		if (_farmerHasKey)
		{
			clipToPlay = "ThinkingLoop";
		}
		else
		{
			clipToPlay = "ThinkingLoop_noKey";
		}
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.play();

		farmerAnim.on_stop_play += FarmerThinkingLoop;
	}

	private void FarmerThinkingLoop(GAFMovieClip _Clip)
	{
		// Example: the counter goes 0 to 1, 1 to 2 and 2 to 3 on replays, and the farmer moves on
		// when the clip stops with it at 3. Thinking therefore plays once plus three replays.
		if (_farmerThinkLoop > FARMER_THINK_MAXLOOP)
		{
			farmerAnim.on_stop_play -= FarmerThinkingLoop;
			_farmerThinkLoop = 0;
			FarmerPlugsTubeIn();
		}
		else
		{
			_farmerThinkLoop++;
			farmerAnim.gotoAndPlay(farmerAnim.currentSequence.startFrame);
		}
	}	

	/// <summary>
	/// Shared by the tyre-check route and the walk-back route; it also starts sending Chicky back
	/// under the truck.
	/// </summary>
	private void FarmerPlugsTubeIn()
	{
		string clipToPlay = string.Empty;
		if (_farmerHasKey)
		{
			clipToPlay = "PlugIn";
		}
		else
		{
			clipToPlay = "PlugIn_noKey";
		}
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.play();

		tubeAnim.setSequence("PlugIn", false);
		tubeAnim.play();

		farmerAnim.on_stop_play += FarmerGetsPump;

		ReturnChickyToUnderTheTruck();
	}

	private void FarmerGetsPump(GAFMovieClip _Clip)
	{
		farmerAnim.on_stop_play -= FarmerGetsPump;

		string clipToPlay = string.Empty;

		pumpSubR.SetActive(false);

		if (_farmerHasKey)
		{
			clipToPlay = "GetPumper";
		}
		else
		{
			clipToPlay = "GetPumper_noKey";
		}
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.play();

		tubeAnim.setSequence("GetPumper", false);
		tubeAnim.play();

		farmerAnim.on_stop_play += FarmerResumePumping;
	}

	private void FarmerResumePumping(GAFMovieClip _Clip)
	{
		farmerAnim.on_stop_play -= FarmerResumePumping;
		LoopFarmerPumping();
	}

	/// <summary>
	/// Restores Chicky's default clamps and compares his x with the second value of the level-1
	/// floor clamps. If he is past it, he walks back to it with the truck input blocker on; when he
	/// is the player, input is blocked too and LateUpdate returns it once he stops. An open toolbox
	/// is closed.
	/// </summary>
	private void ReturnChickyToUnderTheTruck()
	{
		chickyMvmnt.SetClampType(ClampType.Default);
		float[] temp = stageData.GetFloorClamps(stageMaster.currentScene, 1);

		if (chicky.transform.position.x > temp[1])
		{
			chickyMvmnt.enabled = true;

			truckInputBlocker.GetComponent<BoxCollider2D>().enabled = true;

			if (player == chicky)
			{
				blocker.BlockAllInput();
				UI_Handler.SetVisible(false);
				HideFloorButtonsOnLevel(movement.GetFloorLevel());
			}

			MoveCharacterTo(chicky, temp[1]);
			_reinstateWhenIdle = true;
		}

		if (_toolboxIsOpen)
		{
			CloseToolbox();
		}
	}

	#region Misc. Triggers
	/// <summary>
	/// On each front-tyre event, rotates the head to level over 0.3 s, then back to
	/// TRUCK_ROTATION_DEGREES over 0.7 s.
	/// </summary>
	private void TruckHeadShiftUpwards(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		LeanTween.rotateLocal(truckHead, Vector3.zero, 0.3f).onComplete = delegate()
		{
			LeanTween.rotateLocal(truckHead, new Vector3(0, 0, TRUCK_ROTATION_DEGREES), 0.7f);
		};
	}

	private void TyreFlates(GAFMovieClip _Clip)
	{		
		truckFrontTyre.GetComponent<tk2dSpriteAnimator>().Play("S8_TruckTyrePump");
	}
	#endregion

	/// <summary>
	/// Entered after a failed puzzle, or when the puzzle flag is read at a pump cycle's end. The
	/// pumping handler is removed so the cycle does not restart, the substitute farmer takes over,
	/// and a trigger 187 frames into his walk stops the walking sound. The next stop leads to
	/// FarmerGetsHay.
	/// </summary>
	private void FarmerWalksBehindTruck()
	{
		farmerAnim.on_stop_play -= EnableFarmerPumpingLoop;

		SwitchFarmer(farmerSubAnim);		// Custom handler for Farmer to prevent Game Breaking Errors.

		_farmerBehindTruck = true;
		string clipToPlay = string.Empty;
		if (_farmerHasKey)
		{
			clipToPlay = "WalkToBehindTruck";
		}
		else
		{
			clipToPlay = "WalkToBehindTruck_noKey";
		}
		AudioController.Play("S8_FarmerWalk");
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.addTrigger(FarmerWalkBehindTruckSFX, farmerAnim.currentSequence.startFrame + 187);		// Frame is definitely hardcoded but oh well.
		farmerAnim.play();

		tube.SetActive(false);
		pumpSubR.SetActive(false);

		// Climbing onto Cream opens again; climbing down, jumping and the puzzle close, and the
		// steal-key button opens.
		_button4.GetComponent<HitButton>().SetCondition(true);
		_button5.GetComponent<HitButton>().SetCondition(false);
		_button6.GetComponent<HitButton>().SetCondition(false);
		_button8.GetComponent<HitButton>().SetCondition(false);
		_button11.GetComponent<HitButton>().SetCondition(true);

		truckFrontTyre.GetComponent<tk2dSprite>().SetSprite("Truck_Head_Pumping_10");	// Reset

		// The truck side and back door fade back in after 1 s.
		LeanTween.value(truckBackdoor, AlphaTruckBackdoor, 0f, 1f, 0.7f).setDelay(1f);
		LeanTween.value(truckSide, AlphaTruckSide, 0f, 1f, 0.7f).setDelay(1f);
		
		// Chicky is hidden while chickySub plays the failed-puzzle clip, whose event returns the
		// back tyre to sorting order 6.
		chickySub.renderer.enabled = true;
		chicky.renderer.enabled = false;
		
		tk2dSpriteAnimator chickySubAnim = chickySub.GetComponent<tk2dSpriteAnimator>();
		chickySubAnim.Play("BehindTruckPuzzleFail");
		chickySubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
		{
			truckBackTyre.GetComponent<tk2dSprite>().SortingOrder = 6;
			chickySubAnim.AnimationEventTriggered = null;
		};
		chickySubAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			// When the clip ends, Chicky is put at 868 and confined to 840..1665 until the farmer
			// returns.
			ForceShiftCharacterPosition(chicky, CHICKY_UNDERTRUCKPOINT);
			chickyMvmnt.SetOverrideFloorClamps(CHICKY_BOUND_L2, CHICKY_BOUND_R1);
			chickyMvmnt.SetClampType(ClampType.Override);
			chickyMvmnt.DisableSpecialTrigger();
			chickySub.renderer.enabled = false;
			chicky.renderer.enabled = true;
			ReinstateWithCheck();
			chickySubAnim.AnimationCompleted = null;
		};

		// Cream is confined to -120..300 and walked to 300 while the farmer is behind the truck.
		creamMvmnt.SetOverrideFloorClamps(CREAM_BOUND_L1, CREAM_CARTPOINT);
		creamMvmnt.SetClampType(ClampType.Override);
		creamMvmnt.enabled = true;
		MoveCharacterTo(cream, CREAM_CARTPOINT);

		farmerAnim.on_stop_play += FarmerGetsHay;
	}

	private void FarmerWalkBehindTruckSFX(GAFMovieClip _Clip)
	{
		AudioController.Stop("S8_FarmerWalk", 0.4f);
		_Clip.removeTrigger("WalkToBehindTruck");
	}

	private void FarmerGetsHay(GAFMovieClip _Clip)
	{
		farmerAnim.on_stop_play -= FarmerGetsHay;

		// FarmerWalksBackToTruck sets this back to 4.
		truckBackload.GetComponent<tk2dSprite>().SortingOrder = 3;
		pumpSubL.SetActive(true);

		string clipToPlay = string.Empty;
		if (_farmerHasKey)
		{
			clipToPlay = "GetHay";
		}
		else
		{
			clipToPlay = "GetHay_noKey";
		}
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.play();

		farmerAnim.on_stop_play += LoopFarmerFeedCow;
	}

	private void LoopFarmerFeedCow(GAFMovieClip _Clip)
	{
		farmerAnim.on_stop_play -= LoopFarmerFeedCow;
		string clipToPlay = string.Empty;
		if (_farmerHasKey)
		{
			clipToPlay = "FeedCowLoop";
		}
		else
		{
			clipToPlay = "FeedCowLoop_noKey";
		}
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.play();

		// The tube button reopens, since unplugging while the farmer is behind the truck succeeds
		// at once in ChickyPullTube; Cream's right clamp widens to 574.
		_button2.GetComponent<HitButton>().SetCondition(true);

		cream.GetComponent<Movement>().SetOverrideFloorClamps(CREAM_BOUND_L1, CREAM_BOUND_R2);

		farmerAnim.on_stop_play += EnableFarmerFeedCowLoop;
	}

	private void EnableFarmerFeedCowLoop(GAFMovieClip _Clip)
	{
		// At each feed-cycle end, a pending steal plays one no-key cycle and hands over to
		// RequestCreamContinueAnimation; otherwise the cycle repeats. When _tyreIsFlat is set,
		// nothing is played.
		if (!_tyreIsFlat)
		{
			if (_creamIsStealingKey)
			{
				_creamIsStealingKey = false;

				farmerAnim.setSequence("FeedCowLoop_noKey", false);
				farmerAnim.play();

				farmerAnim.on_stop_play += RequestCreamContinueAnimation;
			}
			else
			{
				farmerAnim.gotoAndPlay(farmerAnim.currentSequence.startFrame);
			}
		}
	}

	private void RequestCreamContinueAnimation(GAFMovieClip _Clip)
	{
		farmerAnim.on_stop_play -= RequestCreamContinueAnimation;
		CreamStealsKeyFromFarmerSuccessfully();
	}

	/// <summary>
	/// The farmer's reaction from behind the truck, with a sound trigger 36 frames in; his clip
	/// stopping leads to FarmerWalksBackToTruck.
	/// </summary>
	private void FarmerNoticeTyreDeflating()
	{
		string clipToPlay = string.Empty;
		if (_farmerHasKey)
		{
			clipToPlay = "NoticeGasLeaking2";
		}
		else
		{
			clipToPlay = "NoticeGasLeaking2_noKey";
		}
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.addTrigger(FarmerNoticeGasLeakFromBehindSFX, farmerAnim.currentSequence.startFrame + 36);			// Frame is definitely hardcoded but oh well.
		farmerAnim.play();

		farmerAnim.on_stop_play += FarmerWalksBackToTruck;
	}

	private void FarmerNoticeGasLeakFromBehindSFX(GAFMovieClip _Clip)
	{
		farmerBehindTruckReceiver.SendMessage("PlaySFX", "S8_FarmerNoticeGasLeak2");
		_Clip.removeTrigger("S8_FarmerNoticeGasLeak2");
	}

	private void FarmerWalksBackToTruck(GAFMovieClip _Clip)
	{
		farmerAnim.on_stop_play -= FarmerWalksBackToTruck;

		truckBackload.GetComponent<tk2dSprite>().SortingOrder = 4;

		_button11.GetComponent<HitButton>().SetCondition(false);

		// Two seconds later, Chicky is walked back under the truck and Cream's clamps return to
		// -120..735.
		LeanTween.delayedCall(2f, delegate()
		{
			ReturnChickyToUnderTheTruck();

			// Return cream to latch
			Movement temp = cream.GetComponent<Movement>();
			temp.SetOverrideFloorClamps(CREAM_BOUND_L1, CREAM_BOUND_R1);
		});

		pumpSubL.SetActive(false);

		_farmerBehindTruck = false;

		string clipToPlay = string.Empty;
		if (_farmerHasKey)
		{
			clipToPlay = "WalkToHeadTruck";
		}
		else
		{
			clipToPlay = "WalkToHeadTruck_noKey";
		}
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.play();

		farmerAnim.on_stop_play += FarmerPrepareToPlugTubeIn;
	}
	
	/// <summary>
	/// Switches back to the original farmer, restores Chicky's full clamps and shows pumpSubR.
	/// ReturnFarmerToPlugInThenLoop then shows the tube and rejoins FarmerPlugsTubeIn, the same
	/// path the tyre-check route takes.
	/// </summary>
	private void FarmerPrepareToPlugTubeIn(GAFMovieClip _Clip)
	{
		farmerAnim.on_stop_play -= FarmerPrepareToPlugTubeIn;

		SwitchFarmer(farmerOriAnim);		// Switch back after copout.

		chickyMvmnt.SetOverrideFloorClamps(CHICKY_BOUND_L1, CHICKY_BOUND_R1);		// Return Chicky's movement clamps.

		pumpSubR.SetActive(true);

		string clipToPlay = string.Empty;
		if (_farmerHasKey)
		{
			clipToPlay = "PreparePlugIn";
		}
		else
		{
			clipToPlay = "PreparePlugIn_noKey";
		}
		farmerAnim.setSequence(clipToPlay, false);
		farmerAnim.play();

		farmerAnim.on_stop_play += ReturnFarmerToPlugInThenLoop;
	}

	private void ReturnFarmerToPlugInThenLoop(GAFMovieClip _Clip)
	{
		farmerAnim.on_stop_play -= ReturnFarmerToPlugInThenLoop;

		tube.SetActive(true);

		FarmerPlugsTubeIn();
	}
	#endregion

	#region Get Points
	public float GetBirdhousePoint(GameObject _player)
	{
		// Any object other than chicky gets Cream's point; GetTruckPoint works the same way.
		if (_player == chicky)
		{
			return CHICKY_BIRDPOINT;
		}
		else
		{
			return CREAM_BIRDPOINT;
		}
	}

	public float GetTruckPoint(GameObject _player)
	{
		if (_player == chicky)
		{
			return CHICKY_TRUCKPOINT;
		}
		else
		{
			return CREAM_TRUCKPOINT;
		}
	}

	#region Alpha Update Functions
	/// <summary>
	/// LeanTween value callback that changes only alpha, with RGB kept white. The null check skips
	/// the update once the field has been cleared, as OnDestroy does.
	/// </summary>
	private void AlphaTruckSide(float value)
	{
		if (truckSide != null)
		{
			truckSide.GetComponent<tk2dSprite>().color = new Vector4(1f, 1f, 1f, value);
		}
	}

	private void AlphaTruckBackdoor(float value)
	{
		if (truckBackdoor != null)
		{
			truckBackdoor.GetComponent<tk2dSprite>().color = new Vector4(1f, 1f, 1f, value);
		}
	}
	#endregion
	#endregion

	#region ToolBox
	public void SetToolAs(int toolType)
	{
		// The icon is scaled up only when the first tool is picked; later picks change only
		// currentTool.
		if (!_chickyHasTool)
		{
			_chickyHasTool = true;
			ScaleToolboxIcon(Vector2.one);
		}
		currentTool = toolType;		
	}

	private void ScaleToolboxIcon(Vector2 size)
	{
		LeanTween.scale(toolboxIconParent, size, 0.5f);
	}

	private void OpenToolbox()
	{
		_toolboxIsOpen = true;
		// The colliders are switched on only after the scale-up ends, so tools cannot be tapped
		// while the box opens.
		LeanTween.scale(toolbox, Vector2.one, 0.5f).setEase(LeanTweenType.easeOutQuad ).onComplete = delegate()
		{
			BoxCollider2D[] collider = toolbox.GetComponentsInChildren<BoxCollider2D>();
			foreach (BoxCollider2D col in collider)
			{
				col.enabled = true;
			}
		};
	}

	/// <summary>
	/// Colliders go off at once, before the shrink to 0.001. Input returns only if Chicky is not
	/// walking; when ReturnChickyToUnderTheTruck closes the box during the walk back, LateUpdate
	/// returns it instead.
	/// </summary>
	public void CloseToolbox()
	{
		_toolboxIsOpen = false;

		BoxCollider2D[] collider = toolbox.GetComponentsInChildren<BoxCollider2D>();
		foreach (BoxCollider2D col in collider)
		{
			col.enabled = false;
		}

		LeanTween.scale(toolbox, new Vector2(0.001f, 0.001f), 0.5f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate()
		{
			if (!chickyMvmnt.IsWalking())
			{
				ReinstateWithCheck();
			}
		};
	}
	#endregion

	private bool TruckDoorIsUnlatched()
	{
		if (_topLatchDone && _btmLatchDone)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Stops both clips, moves the target to position1 and the current farmer to position2. The
	/// positions are set before farmerAnim is reassigned, so farmerAnim.transform still refers to
	/// the outgoing farmer; calling it with the active clip does nothing.
	/// </summary>
	private void SwitchFarmer(GAFMovieClip targetFarmer)
	{
		Vector3 position1 = new Vector3(39f, 47f, -1f);
		Vector3 position2 = new Vector3(2550f, 47f, -1f);

		if (farmerAnim == targetFarmer)			// No switching required if they've already been switched.
		{
			return;
		}
		
		farmerOriAnim.stop();
		farmerSubAnim.stop();
		targetFarmer.transform.position = position1;
		farmerAnim.transform.position = position2;

		farmerAnim = targetFarmer;		
	}

	#region Story Bubble
	/// <summary>
	/// Chicky puts the tool away. When both latches are open, the door unlatches and that chain
	/// returns input; otherwise input returns here.
	/// </summary>
	private void CloseStoryBubbleSub(GAFMovieClip _Clip)
	{
		_Clip.on_stop_play -= CloseStoryBubbleSub;

		HideStoryBubble(0.3f, false);

		LeanTween.scale(chickyStorySub.gameObject, new Vector3(0.001f, 0.001f, 0.001f), 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(0.3f);
		storySubMask.SetActive(false);

		chickyAnim.Play("BehindTruckKeepTool");
		AudioController.Stop("S8_UnlockingLatch", 0.4f);
		chickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			if (TruckDoorIsUnlatched())
			{
				TruckDoorUnlatch();
			}
			else
			{
				ReinstateNoHandler();
			}
			chickyAnim.AnimationCompleted = null;
		};
	}
	#endregion

	#region Invoke Functions
	/// <summary>
	/// Each handler in this group maps the current frame's eventInt to sound cues and clears itself
	/// on its last event; here Chicky's walk sound stops and starts before the grass and climb
	/// cues.
	/// </summary>
	private void ChickyTriggerClimbBirdhouse(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		switch (clip.GetFrame(frameNo).eventInt)
		{
			case 0:
				AudioController.Stop("S8_ChickyWalk", 0.4f);
				break;

			case 1:
				AudioController.Play("S8_ChickyWalk");
				break;

			case 2:
				AudioController.Stop("S8_ChickyWalk", 0.4f);
				break;

			case 3:
				AudioController.Play("S8_ChickyWalksOnGrass");
				break;

			case 4:
				AudioController.Play("S8_ChickyClimbOnCreamBirdhouse");
				break;

			case 5:
				AudioController.Play("S8_ChickyWaveOnBirdhouse");
				animator.AnimationEventTriggered = null;
				break;
		}
	}

	/// <summary>
	/// Cream's climb cues, cleared on the fourth event.
	/// </summary>
	private void CreamTriggerClimbBirdhouse(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		switch (clip.GetFrame(frameNo).eventInt)
		{
			case 0:
				AudioController.Play("S8_CreamWalk");
				break;

			case 1:
				AudioController.Stop("S8_CreamWalk", 0.4f);
				break;

			case 2:
				AudioController.Play("S8_ChickyWalksOnGrass");
				break;

			case 3:
				AudioController.Play("S8_ChickyGoesBackToRoad");
				animator.AnimationEventTriggered = null;
				break;
		}
	}

	/// <summary>
	/// Cream's climb-down cues; her walk sound starts and stops twice, and the handler clears on
	/// event 5.
	/// </summary>
	private void CreamTriggerClimbDown(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		switch (clip.GetFrame(frameNo).eventInt)
		{
			case 0:
				AudioController.Play("S8_CreamWalk");
				break;

			case 1:
				AudioController.Stop("S8_CreamWalk", 0.4f);
				break;

			case 2:
				AudioController.Play("S8_ChickyWalksOnGrass");
				break;

			case 3:
				AudioController.Play("S8_ChickyGoesBackToRoad");
				break;

			case 4:
				AudioController.Play("S8_CreamWalk");
				break;

			case 5:
				AudioController.Stop("S8_CreamWalk", 0.4f);
				animator.AnimationEventTriggered = null;
				break;
		}
	}

	/// <summary>
	/// Same opening cues as the climb handler, cleared on event 4.
	/// </summary>
	private void ChickyTriggerBirdhouseCannotReach(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		switch (clip.GetFrame(frameNo).eventInt)
		{
			case 0:
				AudioController.Stop("S8_ChickyWalk", 0.4f);
				break;

			case 1:
				AudioController.Play("S8_ChickyWalk");
				break;

			case 2:
				AudioController.Stop("S8_ChickyWalk", 0.4f);
				break;

			case 3:
				AudioController.Play("S8_ChickyWalksOnGrass");
				break;

			case 4:
				AudioController.Play("S8_ChickyClimbOnCreamBirdhouse");
				animator.AnimationEventTriggered = null;
				break;
		}	
	}

	private void ChickyTriggerBirdhouseDoNothing(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		switch (clip.GetFrame(frameNo).eventInt)
		{
			case 0:
				AudioController.Stop("S8_ChickyWalk", 0.4f);
				break;

			case 1:
				AudioController.Play("S8_ChickyWalksOnGrass");
				break;

			case 2:
				AudioController.Stop("S8_ChickyWalksOnGrass", 0.4f);
				break;

			case 3:
				AudioController.Play("S8_ChickyGoesBackToRoad");
				animator.AnimationEventTriggered = null;
				break;

			case 4:
				AudioController.Play("S8_ChickyBirdhouseCannotReach");
				break;

			case 5:
				AudioController.Stop("S8_ChickyBirdhouseCannotReach", 0.3f);
				break;

			case 6:
				AudioController.Play("S8_ChickyBirdhouseCannotReach", 1f, 0f, 1.4f);
				break;
		}	
	}

	/// <summary>
	/// Cream's cues for the do-nothing clip, cleared on event 6.
	/// </summary>
	private void CreamTriggerBirdhouseDoNothing(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		switch (clip.GetFrame(frameNo).eventInt)
		{
			case 0:
				AudioController.Play("S8_ChickyWalk");
				break;

			case 1:
				AudioController.Stop("S8_ChickyWalk", 0.4f);
				break;

			case 2:
				AudioController.Play("S8_ChickyWalksOnGrass");
				break;

			case 3:
				AudioController.Stop("S8_ChickyWalksOnGrass", 0.4f);
				break;

			case 4:
				AudioController.Play("S8_ChickyGoesBackToRoad");
				break;

			case 5:
				AudioController.Play("S8_CreamWalk");
				break;

			case 6:
				AudioController.Stop("S8_CreamWalk", 0.4f);
				animator.AnimationEventTriggered = null;
				break;
		}
	}

	/// <summary>
	/// Event 2 also flips Cream's sprite partway through the clip.
	/// </summary>
	private void CreamTriggerLookAtBirdhouse(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		switch (clip.GetFrame(frameNo).eventInt)
		{
			case 0:
				AudioController.Play("S8_CreamWalk");
				break;

			case 1:
				AudioController.Stop("S8_CreamWalk", 0.4f);
				break;

			case 2:
				AudioController.Play("S8_ChickyWalksOnGrass");
				cream.GetComponent<Movement>().FlipSprite(true);
				break;

			case 3:
				AudioController.Stop("S8_ChickyWalksOnGrass", 0.4f);
				break;

			case 4:
				AudioController.Play("S8_ChickyWalksOnGrass");
				break;

			case 5:
				AudioController.Stop("S8_ChickyWalksOnGrass", 0.4f);
				AudioController.Stop("S8_CreamWalk", 0.4f);
				animator.AnimationEventTriggered = null;
				break;
		}	
	}

	private void ChickyTriggerUseRod(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo)
	{
		switch (clip.GetFrame(frameNo).eventInt)
		{
			case 0:
				AudioController.Play("S8_ChickyWalk");
				break;

			case 1:
				AudioController.Stop("S8_ChickyWalk", 0.4f);
				break;

			case 2:
				AudioController.Play("S8_ChickyWalksOnGrass");
				break;

			case 3:
				AudioController.Play("S8_ChickyClimbOnCreamBirdhouse");
				break;

			case 4:
				// Event 4 marks the birdhouse done, switches its shake sequence to the complete
				// one, closes the tube button and hides the toolbox icon. It also starts Cream's
				// second look clip, whose two grass sounds play one after the other through
				// PlayAfter and stop together when her clip ends.
				_birdhouseComplete = true;
				birdhouseAnim.setSequence("BirdHouse_Complete_shake", false);
				_button2.GetComponent<HitButton>().SetCondition(false);

				ScaleToolboxIcon(new Vector2(0.001f, 0.001f));

				creamAnim.Play("BirdhouseLookAtBirdhouse2");
				creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
				{					
					creamAnim.AnimationEventTriggered = null;
					AudioController.PlayAfter("S8_WalkOnGrass2", AudioController.Play("S8_WalkOnGrass1"));
				};
				creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
				{					
					creamAnim.AnimationCompleted = null;
					AudioController.Stop("S8_WalkOnGrass1", 0.4f);
					AudioController.Stop("S8_WalkOnGrass2", 0.4f);
				};
				cream.GetComponent<Movement>().FlipSprite(true);

				chickyAnim.AnimationEventTriggered = null;
				break;

			case 5:
				// Event 5 moves the scene onto chickySub3. After ContinueUseRod the birdhouse
				// button closes, the shake button opens, input returns, and the sub loops its
				// fight clip with a sound on each event; CreamShakesBirdhouse later waits on that
				// loop.
				chicky.renderer.enabled = false;
				chickySub3.renderer.enabled = true;

				tk2dSpriteAnimator chickySubAnim = chickySub3.GetComponent<tk2dSpriteAnimator>();
				chickySubAnim.Play("ContinueUseRod");
				chickySubAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
				{	
					_button1.GetComponent<HitButton>().SetCondition(false);
					_button9.GetComponent<HitButton>().SetCondition(true);
					ReinstateNoHandler();
					chickySub3.transform.localPosition = new Vector3(chickySub3.transform.position.x, -215f, chickySub3.transform.position.z);						// Hardcoded. Oh well.
					chickySubAnim.Play("BirdhouseFightLoop");
					chickySubAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator g, tk2dSpriteAnimationClip h, int c)
					{
						AudioController.Play("S8_ChickyFightsBluebird");
					};
					chickySubAnim.AnimationCompleted = null;
				};
				break;
		}	
	}

	private void ChickyClimbDownFromBirdhouse()
	{
		// The first event plays the jump sound and the second the road sound. No completion
		// handler is set here, so callers end the climb through Cream's clip.
		chickyAnim.Play("BirdhouseClimbDown");
		chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
		{
			AudioController.Play("S8_JumpAndLandOnGrass");
			chickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int g)
			{
				chickyAnim.AnimationEventTriggered = null;
				AudioController.Play("S8_ChickyGoesBackToRoad");
			};
		};
	}
	#endregion

	/// <summary>
	/// Key ending: records ending 2 before the achievement check, then starts the ending with the
	/// shade at 0, since no puzzle shaded the scene.
	/// </summary>
	private void UnlockCage()
	{
		PlayerPrefs.SetInt("Chapter5_Ending2", 1);
		UpdateAchievementCriteria(gameObject);

		PlayEnding(0);
	}

	/// <summary>
	/// Clears the shade, shows the cage-unlocked bubble, then fades to black and cuts to the ending
	/// cutscene.
	/// </summary>
	private void PlayEnding(float alphaShaderFrom)
	{
		float delay = 1f;

		LeanTween.value(shader, ShadeFader, alphaShaderFrom, 0f, 0.5f).onComplete = delegate()
		{
			ShowStoryBubbleUntouchBGM(0.5f);
			storyBubble.transform.localPosition = new Vector3(120, 240, storyBubble.transform.localPosition.z);			// Lazily hardcoded
			tk2dSpriteAnimator animations = storyBubble.GetComponentInChildren<tk2dSpriteAnimator>();
			animations.renderer.enabled = true;
			AudioController.Play ("S8_CageUnlocked");
			animations.Play("S8_CageUnlocked");
			animations.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
			{
				// The bubble hide uses delay as it is now, 1 s; a first-time reward below raises
				// delay to 2.5 s only for the fade to black.
				HideStoryBubble(delay, false);
				
				if (!settings.HasRewarded("ACH0_03"))
				{
					settings.RewardAchievement("ACH0_03");
					delay = 2.5f;
				}

				float time = 0.5f;
				// The music fades over 1.5 s while the shade reaches full over 0.5 s after delay.
				// The camera then jumps to the cutscene, which plays while the shade clears after
				// 1 s more and the ending music starts.
				AudioController.StopMusic(time + 1f);
				LeanTween.value(shader, ShadeFader, 0f, 1f, time).setDelay(delay).onComplete = delegate()
				{	
					LeanTween.value(shader, ShadeFader, 1f, 0, 0.5f).setDelay(1f).onComplete = delegate()
					{
						endingBGM = AudioController.PlayMusic("SE_EndingCutscene");
					};
					Camera.main.GetComponent<CameraTracker>().enabled = false;
					Vector3 cameraPos = Camera.main.transform.position;
					Camera.main.transform.position = new Vector3(endingCutscene.transform.position.x, cameraPos.y, cameraPos.z);					

					endingCutscene.play();
					// TheEnd(GAFMovieClip) runs when the cutscene stops.
					endingCutscene.on_stop_play += TheEnd;
				};
			};
		};
	}

	/// <summary>
	/// Removes itself, enables cutsceneCollider and lifts the input block. It restores the music
	/// volume when music is on, and after 3 s brings back the background music.
	/// </summary>
	private void TheEnd(GAFMovieClip _Clip)
	{
		_Clip.on_stop_play -= TheEnd;
		cutsceneCollider.enabled = true;
		// The key's ending comes from a tap that blocked input; the last screen's tap must get through.
		blocker.Unblock();

		if (settings.GetBGMToggle())
		{
			settings.SetBGMVolume(settings.GetBGMMaxVolume());
		}

		LeanTween.delayedCall(3f, delegate()
		{
			// The delayed call can fire after the audio controller is gone, so its instance is
			// checked first.
			if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
			{
				AudioController.PlayMusic("SA_Background", settings.GetBGMMaxVolume(), 3f, 23f).FadeIn(3f);
			}
		});
	}

	/// <summary>
	/// Overload without arguments: drops the pause subscription and loads the main menu.
	/// </summary>
	public void TheEnd()
	{
		if (optMenu != null)
		{
			optMenu.OnPause -= OnPause;
		}
		LoadLevel("MainMenu");
	}

	/// <summary>
	/// Acts only for this object, and is called after each deflation and each recorded ending. The
	/// deflate achievement needs the count to equal 8 exactly; the both-endings achievement needs
	/// both PlayerPrefs flags at 1, which persist across sessions.
	/// </summary>
	public override void UpdateAchievementCriteria(GameObject source)
	{
		if (source == gameObject)
		{
			if (!settings.HasRewarded("ACH5_02"))
			{
				if (_deflateTyreCount == TIMES_NEEDED_TO_DEFLATE_TYRE)
				{
					settings.RewardAchievement("ACH5_02");
				}
			}

			// Find other ending
			if (PlayerPrefs.GetInt("Chapter5_Ending1", 0) == 1
				&& PlayerPrefs.GetInt("Chapter5_Ending2", 0) == 1)
			{
				settings.RewardAchievement("ACH5_03");
			}
		}
	}

	private void OnPause(bool isPaused)
	{
		// Only the ending's music is handled here, and there is none before the ending.
		if (endingBGM == null) return;
		if (isPaused)
		{
			// Example: a 40 s clip with 15 s left saves 25 s, and resuming plays from 25 s with a
			// 0.2 s fade-in.
			pauseTime = endingBGM.clipLength - endingBGM.timeUntilEnd;
			AudioController.StopMusic(0.2f);
		}
		else
		{
			endingBGM = AudioController.PlayMusic("SE_EndingCutscene", settings.GetBGMMaxVolume(), 0f, pauseTime);
			endingBGM.FadeIn(0.2f);
		}
	}

	#region Inefficient Garbage Collection
	/// <summary>
	/// Clears references to scene objects and inherited fields, and removes the pause handler so
	/// the option menu no longer calls into this destroyed object.
	/// </summary>
	void OnDestroy()
	{
		chickySub = null;
		chickySub2 = null;
		truckInputBlocker = null;
		truckHead = null;
		truckFrontTyre = null;
		truckBackTyre = null;
		truckSide = null;
		truckBackdoor = null;
		truckLatch = null;
		truckBackload = null;
		airLeak = null;
		manhole = null;
		bluebird = null;
		bluebirdSub = null;
		birdhouse = null;
		birdhouseGAF = null;
		farmer = null;
		farmerSub = null;
		tube = null;
		pumpSubR = null;
		pumpSubL = null;
		toolbox = null;
		toolboxIconParent = null;
		bluebirdAnim = null;
		bluebirdSubAnim = null;
		farmerAnim = null;
		farmerOriAnim = null;
		farmerSubAnim = null;
		tubeAnim = null;
		birdhouseAnim = null;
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
		chickyMvmnt = null;
		creamMvmnt = null;
		houseCrack = null;

		if (optMenu != null)
		{
			optMenu.OnPause -= OnPause;
		}
	}
	#endregion
}
