/*
 * Runs one scene's interactions. A tap arrives in Tap, which blocks input, may walk the player
 * toward the hotspot and queues it; LateUpdate then passes the queued hotspot to ExecuteQueue once
 * the walk ends. Each action plays a tk2d clip and chains its next step through
 * AnimationEventTriggered or AnimationCompleted handlers, and each handler clears itself so the
 * shared animator does not run it again. Shared fields track the bench and plate slots, whether
 * the plate holds milk and which carry library Cream's Movement uses, and HitButton conditions
 * expose only the steps that fit that state. Button conditions chain the steps: solving the rope
 * puzzle opens the cow, a full plate at the mid-right slot opens the climb from the bench,
 * releasing Chicky opens the manhole, and lifting it opens the exit, which ends in a cutscene that
 * unlocks Chapter5 and loads MainMenu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scene7 : InteractionBase
{
    /// <summary>
    /// Hotspots matched by reference in Tap and ExecuteQueue. _button1 toggles the calf climb,
    /// _button4 sends Cream to the cow and _button6 starts the manhole exit; the rest are queued
    /// and run after any walk.
    /// </summary>
    public GameObject _button1;
    public GameObject _button2;
    public GameObject _button3;
    public GameObject _button4;
    public GameObject _button5;
    public GameObject _button6;
    public GameObject _button7;
    public GameObject _button8;
    public GameObject _button9;
    /// <summary>
    /// Bench hotspots. The p1, p2 and p3 groups belong to the left, middle and right bench slots,
    /// as SetUpperBenchButtonsAtCurrentLocation and the push targets in ExecuteQueue show.
    /// </summary>
    public GameObject _p1Up;
    public GameObject _p1Right;
    public GameObject _p1Puzzle;
    public GameObject _p1Down;
    public GameObject _p2Up;
    public GameObject _p2Down;
    public GameObject _p2Left;
    public GameObject _p2Right;
    public GameObject _p3Up;
    public GameObject _p3Down;
    public GameObject _p3Left;
    public GameObject _p3Action;
    /// <summary>
    /// Plate spots. ExecuteQueue maps _plateButton1 to _plateButton4 onto PLATE_LEFT to
    /// PLATE_RIGHT.
    /// </summary>
    public GameObject _plateButton1;
    public GameObject _plateButton2;
    public GameObject _plateButton3;
    public GameObject _plateButton4;
    public GameObject hangingChicky;
    /// <summary>
    /// Extra Cream sprites shown while Cream's own renderer is hidden: creamSubA for the reach from
    /// the right bench slot, creamSubB for the climb from bench to calf and the release.
    /// </summary>
    public GameObject creamSubA;
    public GameObject creamSubB;
    public GameObject rightCow;
    public GameObject leftCow;
    public GameObject leftCowHead;
    public GameObject leftCowBody;
    public GameObject leftCowStoryBubble;
    public GameObject calf;
    public GameObject calfStoryBubble;
    public GameObject hangingHay;
    public GameObject hangingHayRope;
    /// <summary>
    /// Each child is one hay piece. PuzzleSuccess shows and animates only the children that have at
    /// most one child of their own.
    /// </summary>
    public Transform floatingHayParent;
    public GameObject hay;
    public GameObject plate;
    public GameObject bench;
    public GameObject manhole;
    public GameObject fly1;
    public GameObject fly2;
    /// <summary>
    /// Tap checks whether Chicky's walk destination is within 1.0 of this object to decide whether
    /// Chicky must walk before the exit.
    /// </summary>
    public GameObject manholeJumpPoint;
    public GAFMovieClip manholeCutscene;

    /// <summary>
    /// Bench slots. Pushing compares them numerically, so a larger value is further right.
    /// </summary>
    const int BENCH_LEFT = 1;
    const int BENCH_MID = 2;
    const int BENCH_RIGHT = 3;
    /// <summary>
    /// Plate slots. SetPlateButtonAtCurrentLocation finds a slot's button by looking for the slot
    /// number, such as "3", inside the button name.
    /// </summary>
    const int PLATE_LEFT = 1;
    const int PLATE_MIDLEFT = 2;
    const int PLATE_MIDRIGHT = 3;
    const int PLATE_RIGHT = 4;

    /// <summary>
    /// Animator of the hanging Chicky. The event handler set in Start keeps its struggle looping.
    /// </summary>
    tk2dSpriteAnimator hangingChickyAnim;
    /// <summary>
    /// Container found by the PuzzleContainer tag when the rope puzzle starts. It is destroyed and
    /// cleared after a successful outcome.
    /// </summary>
    GameObject ropePuzzle;
    /// <summary>
    /// Holds the seven lower bench buttons. The Down, Puzzle and Action buttons are handled
    /// separately.
    /// </summary>
    List<GameObject> benchButtons;
    List<GameObject> plateButtons;

    /// <summary>
    /// Once true, it keeps _p1Puzzle from being enabled again when Cream climbs the left bench
    /// slot.
    /// </summary>
    bool _puzzleSolved;
    /// <summary>
    /// Flipped by each _button1 tap, before the climb or descent animation runs.
    /// </summary>
    bool _isStandingOnCalf;
    bool _isStandingOnBench;
    /// <summary>
    /// The first _button2 action sets this and only shows the calf's request; every later one runs
    /// MilkForCalf.
    /// </summary>
    bool _calfWantsMilk;
    /// <summary>
    /// Set by CheckTheCow when Cream fills the plate, and cleared when the calf drinks from it.
    /// </summary>
    public bool _plateHasMilk;
    /// <summary>
    /// Starts at BENCH_MID, which matches SetPrologueEndSettings enabling the p2 buttons.
    /// </summary>
    int _benchLocation = BENCH_MID;
    /// <summary>
    /// Starts at PLATE_RIGHT. Every plate button tap overwrites it, whether Cream picks the plate
    /// up or puts it down.
    /// </summary>
    int _plateLocation = PLATE_RIGHT;
    bool _manholeOpen;
    bool _chickyIsReleased;
    /// <summary>
    /// Tap raises these flags after a walk starts. LateUpdate checks them each frame and runs the
    /// matching action once the walker stops, and each action clears its own flag.
    /// </summary>
    public bool _climbOnCalfTrigger;
    public bool _goToCowTrigger;
    public bool _goToManholeTrigger;
    public bool _goToManholeTriggerForChicky;
    /// <summary>
    /// x position Chicky walks to before the manhole exit.
    /// </summary>
    float _manholeButtonPoint = 545.4263f;
    /// <summary>
    /// Goes up by one for each drink at the right plate slot. Reaching TIMES_NEEDED_TO_FEED_CALF
    /// grants ACH4_02.
    /// </summary>
    int _feedCalfCount;
    const int TIMES_NEEDED_TO_FEED_CALF = 3;

    // --------------------------------------------------------------------------------------
    // MonoBehaviour-Based Functions
    // --------------------------------------------------------------------------------------

    void Start()
    {
        // Loads the rope puzzle scene on top of this one. StartRopePuzzle later finds its
        // container by the PuzzleContainer tag.
        Application.LoadLevelAdditive("Puzzle5");

        AudioController.PlayMusic("SA_Background");

        benchButtons = new List<GameObject>();
        plateButtons = new List<GameObject>();

        // Only the lower bench buttons go in this list, in p1, p2, p3 order.
        // SetLowerBenchButtonsAtCurrentLocation filters them by name.
        benchButtons.Add(_p1Up);
        benchButtons.Add(_p1Right);
        benchButtons.Add(_p2Up);
        benchButtons.Add(_p2Left);
        benchButtons.Add(_p2Right);
        benchButtons.Add(_p3Up);
        benchButtons.Add(_p3Left);

        plateButtons.Add(_plateButton1);
        plateButtons.Add(_plateButton2);
        plateButtons.Add(_plateButton3);
        plateButtons.Add(_plateButton4);

        // Takes the first object tagged ToBeChanged whose name equals SHADER. If none matches,
        // shader keeps the value it already had.
        GameObject[] potentials = GameObject.FindGameObjectsWithTag("ToBeChanged");
        foreach (GameObject current in potentials) 
            if (current.name.Equals(SHADER)) { shader = current; break; }

        if (CharacterSwitcher.Instance != null)
        {
            // Removing before adding leaves this instance with exactly one OnSwitchPlayer
            // subscription, even if the handler was attached before.
            CharacterSwitcher.Instance.OnSwitchPlayer -= OnSwitchPlayer;
            CharacterSwitcher.Instance.OnSwitchPlayer += OnSwitchPlayer;
        }

        // Chicky starts with special trigger 3. The HangRelease handler in ReleaseChicky disables
        // it when Chicky drops free.
        chicky.GetComponent<Movement>().EnableSpecialTrigger();
        chicky.GetComponent<Movement>().SetSpecialTrigger(3);

        hangingChickyAnim = hangingChicky.GetComponent<tk2dSpriteAnimator>();
        hangingChickyAnim.Play("HangStruggle");
        hangingChicky.SendMessage("PlayWithSound");
        // Any event in HangStruggle restarts the clip from frame 15 with its sound, so the
        // struggle loops over its later frames.
        hangingChickyAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
            hangingChickyAnim.PlayFromFrame("HangStruggle", 15);
            hangingChicky.SendMessage("PlayWithSound");
        };

		tk2dSpriteAnimator flyAnim1 = fly1.GetComponent<tk2dSpriteAnimator>();
		tk2dSpriteAnimator flyAnim2 = fly2.GetComponent<tk2dSpriteAnimator>();
		BoxCollider2D fly1Col = fly1.GetComponent<BoxCollider2D>();
		BoxCollider2D fly2Col = fly2.GetComponent<BoxCollider2D>();

		flyAnim1.Play("S7_Flies01");
		fly1.SendMessage("PlayWithSound");
        // Each fly clip has two event kinds. eventInt 1 enables the fly's collider and stops its
        // sound; eventInt 2 disables the collider and restarts the sound, so the fly can be hit
        // only between those events.
        flyAnim1.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
            tk2dSpriteAnimationFrame frame = flyAnim1.CurrentClip.GetFrame(flyAnim1.CurrentFrame);

            switch (frame.eventInt)
            {
                case 1: 
					fly1Col.enabled = true; 
					fly1.SendMessage("StopSound");
					break;
                case 2:
					fly1Col.enabled = false;
					fly1.SendMessage("PlayWithSound");
					break;
            }
        };

		flyAnim2.Play("S7_Flies02");
		fly2.SendMessage("PlayWithSound");
		flyAnim2.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
			tk2dSpriteAnimationFrame frame = flyAnim2.CurrentClip.GetFrame(flyAnim2.CurrentFrame);

			switch (frame.eventInt)
			{
				case 1: 
					fly2Col.enabled = true;
					fly2.SendMessage("StopSound");
					break;
				case 2:
					fly2Col.enabled = false;
					fly2.SendMessage("PlayWithSound");
					break;
			}
        };

        // Stays false until SetPrologueEndSettings sets it.
        _reinstateWithHandler = false;

		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
        // Begin waits one second before the prologue starts.
        StartCoroutine(Begin());
    }

    /// <summary>
    /// Coroutine that waits 1.0 s, then plays the prologue clip.
    /// </summary>
    IEnumerator Begin()
    {
        yield return new WaitForSeconds(1.0f);
        PlayPrologue();
    }

    void LateUpdate()
    {
        // Only one branch runs per frame, and a queued interaction takes precedence over the walk
        // triggers. Each trigger stays set and is checked every frame until its walker stops.
        if (_queueIsPresent)
        {
            if (!movement.IsWalking())
            {
                _queueIsPresent = false;
                ExecuteQueue(_interactionQueue);
            }
        }

        else if (_climbOnCalfTrigger)
        {
            if (!player.GetComponent<Movement>().IsWalking())
                ClimbUpTheCalf();
        }

        else if (_goToCowTrigger)
        {
            if (!player.GetComponent<Movement>().IsWalking())
                CheckTheCow();
        }

        else if (_goToManholeTrigger == true)
        {
            if (!player.GetComponent<Movement>().IsWalking())
                ExitThroughTheManhole();
        }

        else if (_goToManholeTriggerForChicky == true)
        {
            // This branch waits on Chicky's Movement, not the player's, because Tap sent Chicky
            // walking while Cream is the player.
            if (!chicky.GetComponent<Movement>().IsWalking())
                ExitThroughTheManhole();
        }
    }

    /// <summary>
    /// Entry point for every hotspot tap. It either starts an action directly, sets a walk trigger
    /// for LateUpdate, or queues the hotspot for ExecuteQueue.
    /// </summary>
    public override void Tap(GameObject source)
    {
        // _button9 (cow looks at hay) does not block input or hide the UI and the floor buttons,
        // because CowLooksAtHay never calls ReinstateWithCheck to undo it.
        if (source != _button9)
        {
            blocker.BlockAllInput();
            UI_Handler.SetVisible(false);
            HideFloorButtonsOnLevel(movement.GetFloorLevel());
        }

        if (source == _button1)
        {
            // The first tap walks Cream to x 624, and LateUpdate climbs once the walk ends; the
            // next tap climbs down. _isStandingOnCalf flips at once, before either animation runs.
            if (!_isStandingOnCalf)
            {
                MovePlayerTo(624f);
                _climbOnCalfTrigger = true;
                _isStandingOnCalf = true;
            }

            else
            {
                ClimbDownTheCalf();
                _isStandingOnCalf = false;
            }
        }

        else if (source == _button4)
        {
            // Cream walks to x -387.0581, and LateUpdate calls CheckTheCow once she stops.
            MovePlayerTo(-387.0581f);
            _goToCowTrigger = true;
        }

        else if (source == _button6)
        {
			// With Cream as player, Chicky walks to _manholeButtonPoint unless its destination is
			// already within 1.0 of manholeJumpPoint. In that case the exit starts at once.
			if (player == cream)
			{
				if (!TheseTwoAreNear(chicky.GetComponent<Movement>().GetDestination(), manholeJumpPoint, 1.0f))
				{
					chicky.GetComponent<Movement>().enabled = true;
					MoveCharacterTo(chicky, _manholeButtonPoint);
					_goToManholeTriggerForChicky = true;
				}

				else
					ExitThroughTheManhole();
			}

			else
			{
				// With any other player, Chicky is still sent to the point, but the trigger waits
				// on the player's Movement.
				MoveCharacterTo(chicky, _manholeButtonPoint);
				_goToManholeTrigger = true;
			}
        }

        else
        {
            // The listed hotspots are acted on where the player stands. Any other hotspot walks
            // the player to its x, unless the current destination is already within 3.0 of it.
            // Either way the hotspot is queued and runs when walking stops.
            if (source != _button2 &&
                source != _button7 &&
                source != _button8 &&
                source != _button9 &&
                source != _p1Up &&
                source != _p1Down &&
                source != _p1Puzzle &&
                source != _p2Down &&
                source != _p3Down &&
                source != _p3Action &&
                source != _plateButton1)
                if (!TheseTwoAreNear(movement.GetDestination(), source, 3.0f)) MovePlayerTo(source.transform.position.x);

            _queueIsPresent = true;
            _interactionQueue = source;
        }
    }

    /// <summary>
    /// Called from LateUpdate once the walk toward a queued hotspot ends. Each branch starts the
    /// animation chain for that hotspot.
    /// </summary>
    void ExecuteQueue(GameObject source)
    {
        if (source == _button2)
        {
            if (!_calfWantsMilk)
            {
                _calfWantsMilk = true;
                CalfWantsMilk();
            }

            else
                MilkForCalf();
        }

        else if (source == _button3)
        {
            // The hanging Chicky's struggle replays only if it is not already playing. Its random
            // idle clips restart when that replay completes.
            if (!hangingChickyAnim.IsPlaying("HangStruggle"))
            {
                hangingChicky.GetComponent<PlayAnimationAtRandom>().StopAllRandomAnimations();
                hangingChickyAnim.Play("HangStruggle");
                hangingChicky.SendMessage("PlayWithSound");
                hangingChickyAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
                {
                    hangingChicky.GetComponent<PlayAnimationAtRandom>().RestartRandomAnimations();
                    hangingChickyAnim.AnimationCompleted = null;
                };
            }

            // Cream's reach always fails from here. ReinstateWithCheck runs when the clip ends.
            creamAnim.Play("TryToReachChicky");
			AudioController.Play("S7_CreamJumpCannotReach");
            creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
            {
                ReinstateWithCheck();
                creamAnim.AnimationCompleted = null;
            };
        }

        else if (source == _button5)
            PrepareToLiftManhole();

        else if (source == _button7)
            ClimbUpTheCalfFromTheBench();

        else if (source == _button8)
            ReleaseChicky();

        else if (source == _button9)
            CowLooksAtHay();

        else if (source == _p3Action)
            TryToReachForChicky();

        else if (source == _p1Puzzle)
            DoPuzzle();

        else if (source == _p1Right)
            PrePushTheBench(BENCH_MID);

        else if (source == _p2Left)
            PrePushTheBench(BENCH_LEFT);

        else if (source == _p2Right)
            PrePushTheBench(BENCH_RIGHT);

        else if (source == _p3Left)
            PrePushTheBench(BENCH_MID);

        else if (source == _plateButton1)
        {
            // The tapped button's slot is stored before CallPlateAnimationForCream picks between
            // picking up and putting down, so it is stored in both cases.
            _plateLocation = PLATE_LEFT;
            CallPlateAnimationForCream();
        }

        else if (source == _plateButton2)
        {
            _plateLocation = PLATE_MIDLEFT;
            CallPlateAnimationForCream();
        }

        else if (source == _plateButton3)
        {
            _plateLocation = PLATE_MIDRIGHT;
            CallPlateAnimationForCream();
        }

        else if (source == _plateButton4)
        {
            _plateLocation = PLATE_RIGHT;
            CallPlateAnimationForCream();
        }

        else if (source == _p1Up || source == _p2Up || source == _p3Up)
            PreClimbUpTheBench();

        else if (source == _p1Down || source == _p2Down || source == _p3Down)
            PreClimbDownTheBench();
    }

    // --------------------------------------------------------------------------------------
    // Miscellaneous Functions
    // --------------------------------------------------------------------------------------

    // STARTING
    void StartRopePuzzle()
    {
        // Fades the shade to 0.5 over 0.5 s, switches to the puzzle camera and starts Puzzle5
        // inside the container loaded additively in Start.
        ActivatePuzzle();
        LeanTween.value(shader, ShadeFader, 0f, 0.5f, 0.5f);
        ropePuzzle = GameObject.FindGameObjectWithTag("PuzzleContainer");

        stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToPuzzleCamera();
        ropePuzzle.GetComponentInChildren<Puzzle5>().Begin();
    }

    // FINISHING
    public void SetRopePuzzleOutcome(bool success)
    {
        // Reverses StartRopePuzzle: it deactivates the puzzle, returns to the scene camera and
        // fades the shade from 0.5 back to 0. The outcome is acted on only after that fade.
        DeactivatePuzzle();

		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToSceneCamera();

        // Cancels any running shade tween first, so it cannot fight the fade out.
        if (LeanTween.isTweening(shader)) LeanTween.cancel(shader);
        LeanTween.value(shader, ShadeFader, 0.5f, 0f, 0.5f).onComplete = delegate ()
        {
            if (success)
            {
                PuzzleSuccess();
                // DestroyImmediate removes the container at once, and the field is cleared with
                // it.
                UnityEngine.Object.DestroyImmediate(ropePuzzle);
                ropePuzzle = null;
            }

            else
            {
				AudioController.Play("S7_RopePuzzleUnsolved");
                // Resumes Cream's clip paused in DoPuzzle. Control returns only when that clip
                // completes.
                creamAnim.Resume();
                creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
                {
                    ReinstateWithCheck();
                    creamAnim.AnimationCompleted = null;
                };
            }
        };
    }

    /// <summary>
    /// Input is unblocked and the Cream-only UI shown only after the prologue clip ends. The hay's
    /// sorting order 6 is the value OnSwitchPlayer later restores for Cream.
    /// </summary>
    void PlayPrologue()
    {
		AudioController.Play("S7_CreamDizzy");
        creamAnim.Play("S7_Prologue");
        creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
        {
            blocker.Unblock();
            UI_Handler.SetVisibleCreamOnly(true, true);
            hay.GetComponent<tk2dSprite>().SortingOrder = 6;
            creamAnim.AnimationCompleted = null;
        };
    }

    /// <summary>
    /// Cream pauses at the first event of ClimbOnCalf1 and stays on the calf with her Movement off,
    /// switching disabled and _button2 off. ClimbDownTheCalf resumes the same clip for the descent.
    /// </summary>
    void ClimbUpTheCalf()
    {
        _climbOnCalfTrigger = false;
        _button2.GetComponent<HitButton>().SetCondition(false);

        creamAnim.Play("ClimbOnCalf1");
		AudioController.Play("S7_CreamClimbOnCalf");
        creamAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
            creamAnim.Pause();
            cream.GetComponent<Movement>().enabled = false;
            ReinstateWithCheck();

            stageMaster.SetSwitchWithPlayback(false);
            cream.GetComponent<Movement>().EnableSpecialTrigger();

            creamAnim.AnimationEventTriggered = null;
        };
    }

    /// <summary>
    /// Resumes the clip paused in ClimbUpTheCalf. When it ends, Movement, switching and _button2
    /// return and Cream walks to x 523.5554.
    /// </summary>
    void ClimbDownTheCalf()
    {
        _button2.GetComponent<HitButton>().SetCondition(true);
        creamAnim.Resume();
        creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
        {
            cream.GetComponent<Movement>().enabled = true;
            stageMaster.SetSwitchWithPlayback(true);
            cream.GetComponent<Movement>().DisableSpecialTrigger();

            ReinstateWithCheck();
            MovePlayerTo(523.5554f);
            creamAnim.AnimationCompleted = null;
        };
    }

    /// <summary>
    /// Branches on Cream's carry library. NORMAL_LIBRARY means empty hands, so the tap picks the
    /// plate up; any plate library puts it down.
    /// </summary>
    void CallPlateAnimationForCream()
    {
        if (cream.GetComponent<Movement>().GetLibrary() == Movement.NORMAL_LIBRARY)
            PickThePlateUp();

        else
            PutThePlateDown();
    }

    /// <summary>
    /// Switching is disabled while Cream carries the plate. Bench and interaction buttons go off,
    /// and each plate button's mark shows DropPlate.
    /// </summary>
    void PickThePlateUp()
    {
        stageMaster.SetSwitchWithPlayback(false);

        DisableAllBenchButtons();
        DisableInteractionButtons();
        UpdatePlateButtonSprites(true);

        if (_plateHasMilk)
            creamAnim.Play("PlatePickUpWithMilk");
        else
            creamAnim.Play("PlatePickUp");

        creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
            creamAnim.AnimationEventTriggered = null;
			AudioController.Play("S7_PickupPlate");
        };

        creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
        {
            ReinstateWithCheck(); 
            creamAnim.AnimationCompleted = null;
        };

        // A full plate switches Cream to PLATEWITHMILK_LIBRARY and turns _button4 off. An empty
        // plate uses PLATE_LIBRARY, which CheckTheCow looks for before filling it.
        if (_plateHasMilk)
        {
            cream.GetComponent<Movement>().SetLibrary(Movement.PLATEWITHMILK_LIBRARY);
            _button4.GetComponent<HitButton>().SetCondition(false);
        }

        else
            cream.GetComponent<Movement>().SetLibrary(Movement.PLATE_LIBRARY);

        // The separate plate object is hidden while Cream carries it.
        plate.renderer.enabled = false;

        // All four plate buttons become active as drop spots.
        foreach (GameObject btn in plateButtons)
            btn.GetComponent<HitButton>().SetCondition(true);
    }

    /// <summary>
    /// The library and buttons change immediately. The plate object reappears, moved to Cream's x,
    /// only when the clip completes, and switching returns then too.
    /// </summary>
    void PutThePlateDown()
    {
        if (_plateHasMilk)
            creamAnim.Play("PlatePutDownWithMilk");
        else
            creamAnim.Play("PlatePutDown");
            
        creamAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
            creamAnim.AnimationEventTriggered = null;
			AudioController.Play("S7_DropPlate");
        };
            
        creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
        {
            plate.transform.position = new Vector3(cream.transform.position.x, plate.transform.position.y, plate.transform.position.z);

            plate.renderer.enabled = true;
            ReinstateWithCheck();

            stageMaster.SetSwitchWithPlayback(true);
            creamAnim.AnimationCompleted = null;
        };

        // _button4 is turned off whenever Cream holds a full plate, by PickThePlateUp or
        // CheckTheCow, so it reopens here only for a full plate.
        if (_plateHasMilk)
            _button4.GetComponent<HitButton>().SetCondition(true);

        cream.GetComponent<Movement>().SetLibrary(Movement.NORMAL_LIBRARY);
        EnableBenchButtons();
        // EnablePlateButton enables the button named for _plateLocation and turns the other three
        // off. The mark sprites return to Plate.
        EnablePlateButton();
        EnableInteractionButtons();
        UpdatePlateButtonSprites(false);
    }

    /// <summary>
    /// Picks the push direction and target x, then turns Cream if needed before PushTheBench.
    /// Example: the bench is at BENCH_MID (2) and _p2Left asks for BENCH_LEFT (1); 1 &gt; 2 is
    /// false, so the target is the bench's x minus 490. A target equal to _benchLocation also takes
    /// the left branch. _p1Right and _p3Left both ask for BENCH_MID, so each push moves one slot
    /// and 490 in x.
    /// </summary>
    void PrePushTheBench(int targetLoc)
    {
        float targetPos = 0f;
        bool _moveRight;
        Movement movement = cream.GetComponent<Movement>();

        if (targetLoc > _benchLocation)
        {
            _moveRight = true;
            targetPos = bench.transform.position.x + 490f;
        }

        else
        {
            _moveRight = false;
            targetPos = bench.transform.position.x - 490f;
        }

        // In all four branches FlipSprite receives the push direction and facingRight is set to
        // its opposite. TurnLeft plays first only when IsFacingRight() differed from the push
        // direction, and the push then waits for that clip.
        if (movement.IsFacingRight())
        {
            if (_moveRight)
            {
                movement.FlipSprite(true);
                movement.facingRight = false;
                PushTheBench(targetLoc, targetPos);
            }

            else
            {
                movement.FlipSprite(false);
                movement.facingRight = true;
                creamAnim.Play("TurnLeft");
                creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
                {
                    PushTheBench(targetLoc, targetPos);
                    creamAnim.AnimationCompleted = null;
                };
            }
        }

        else
        {
            if (_moveRight)
            {
                movement.FlipSprite(true);
                movement.facingRight = false;
                creamAnim.Play("TurnLeft");
                creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
                {
                    PushTheBench(targetLoc, targetPos);
                    creamAnim.AnimationCompleted = null;
                };
            }

            else
            {
                movement.FlipSprite(false);
                movement.facingRight = true;
                PushTheBench(targetLoc, targetPos);
            }
        }
    }

    /// <summary>
    /// Cream's Movement stays disabled, and the plate buttons and _button3 stay off, until
    /// BenchPull2 completes.
    /// </summary>
    void PushTheBench(int targetLoc, float targetPos)
    {
        Movement creamMovement = cream.GetComponent<Movement>();
        creamMovement.enabled = false;

        DisableAllPlateButtons();
        _button3.GetComponent<HitButton>().SetCondition(false);

        creamAnim.Play("BenchPull1");

        // The first event of BenchPull1 only starts the drag sound and installs a second handler.
        // The second event starts both 4.5 s tweens, so bench and Cream reach targetPos together.
        creamAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
			AudioController.Play("S7_DragBenchNew");
            creamAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator g, tk2dSpriteAnimationClip h, int i)
            {
                LeanTween.moveX(bench, targetPos, 4.5f);
                // Only Cream's tween has an onComplete. Both tweens share duration and target, so
                // it also marks the bench's arrival.
                LeanTween.moveX(cream, targetPos, 4.5f).onComplete = delegate ()
                {
                    AudioController.Stop("S7_DragBenchNew", 0.3f);
                    creamAnim.Play("BenchPull2");

                    creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator d, tk2dSpriteAnimationClip e)
                    {
                        // The new slot is stored only after the move, so the helpers that follow
                        // enable the lower and plate buttons for the slot the bench now occupies.
                        SetBenchLocation(targetLoc);
                        EnablePlateButton();
                        EnableBenchButtons();
                        ReinstateWithCheck();
                        _button3.GetComponent<HitButton>().SetCondition(true);
                        creamMovement.enabled = true;
                        creamMovement.StopInPlace();
                        creamAnim.AnimationCompleted = null;
                    };
                };

                // Cleared after the tweens start, so later events in the clip cannot start them
                // again.
                creamAnim.AnimationEventTriggered = null;
            };
        };
    }
  
    /// <summary>
    /// If Cream faces right, TurnLeft plays before the climb. Otherwise the sprite and facing flag
    /// are set directly and the climb starts at once.
    /// </summary>
    void PreClimbUpTheBench()
    {
        if (cream.GetComponent<Movement>().IsFacingRight())
        {
            creamAnim.Play("TurnLeft");
            creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
            {
                creamAnim.AnimationCompleted = null;
                ClimbUpTheBench();
            };
        }

        else
        {
            cream.GetComponent<Movement>().FlipSprite(false);
            cream.GetComponent<Movement>().facingRight = true;
            ClimbUpTheBench();
        }
    }

    /// <summary>
    /// On completion the lower buttons at the current slot go off and the upper ones on. At
    /// BENCH_LEFT that includes _p1Puzzle only while the puzzle is unsolved. Switching stays off
    /// while Cream is on the bench.
    /// </summary>
    void ClimbUpTheBench()
    {
        creamAnim.Play("BenchClimbUp");
        creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
        {
            SetLowerBenchButtonsAtCurrentLocation(false);
            SetUpperBenchButtonsAtCurrentLocation(true);

            ReinstateWithCheck();

            _isStandingOnBench = true;
            cream.GetComponent<Movement>().EnableSpecialTrigger();

            stageMaster.SetSwitchWithPlayback(false);
            creamAnim.AnimationCompleted = null;
        };
    }

    /// <summary>
    /// Descends with no facing check, unlike the climb up.
    /// </summary>
    void PreClimbDownTheBench()
    {
        ClimbDownTheBench();
    }

    /// <summary>
    /// Plays BenchClimbDown, then TurnRight. Only after both does it restore the lower buttons,
    /// clear _isStandingOnBench and allow switching again.
    /// </summary>
    void ClimbDownTheBench()
    {
        creamAnim.Play("BenchClimbDown");
        creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
        {
            creamAnim.Play("TurnRight");
            creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator c, tk2dSpriteAnimationClip d)
            {
                 SetLowerBenchButtonsAtCurrentLocation(true);
                 SetUpperBenchButtonsAtCurrentLocation(false);

                 movement.facingRight = true;

                 _isStandingOnBench = false;
                 ReinstateWithCheck();

                 cream.GetComponent<Movement>().DisableSpecialTrigger();
                 stageMaster.SetSwitchWithPlayback(true);

                 creamAnim.AnimationCompleted = null;
            };
        };
    }

    /// <summary>
    /// Works only while _isStandingOnBench; otherwise Cream tries and fails to reach Chicky. On
    /// success the camera stops tracking and creamSubB replaces Cream's sprite for ClimbOnCalf2.
    /// Cream's renderer stays hidden until ReleaseChicky completes.
    /// </summary>
    void ClimbUpTheCalfFromTheBench()
    {
        if (_isStandingOnBench)
        {
            tk2dSpriteAnimator creamSubAnim = creamSubB.GetComponent<tk2dSpriteAnimator>(); 

            Camera.main.GetComponent<CameraTracker>().enabled = false;
            cream.renderer.enabled = false;
            creamSubB.renderer.enabled = true;

            creamSubAnim.Play("ClimbOnCalf2");
            creamSubAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
            {
                ReinstateWithCheck();
                creamSubAnim.AnimationCompleted = null;
            };

            // These conditions change at once, not on completion, which leaves _button8 as the
            // next step.
            _p3Action.GetComponent<HitButton>().SetCondition(false);
            _p3Down.GetComponent<HitButton>().SetCondition(false);
            _button7.GetComponent<HitButton>().SetCondition(false);
            _button8.GetComponent<HitButton>().SetCondition(true);
        }

        else
        {
            creamAnim.Play("TryToReachChicky");
			AudioController.Play("S7_CreamJumpCannotReach");
            creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
            {
                ReinstateWithCheck();
                creamAnim.AnimationCompleted = null;
            };
        }
    }

    /// <summary>
    /// Chains three animators. creamSubB's first event starts HangRelease on the hanging Chicky,
    /// whose completion reveals the playable Chicky. creamSubB's own completion restores Cream.
    /// </summary>
    void ReleaseChicky()
    {
        tk2dSpriteAnimator creamSubAnim = creamSubB.GetComponent<tk2dSpriteAnimator>();
        AudioController.Play("S7_ChickyRelease", 1f, 0.5f);
        creamSubAnim.Play("ReleaseChicky");

        creamSubAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
            hangingChicky.GetComponent<tk2dSprite>().SortingOrder = 7;
            hangingChicky.GetComponent<PlayAnimationAtRandom>().StopAllRandomAnimations();
            hangingChickyAnim.Play("HangRelease");

            hangingChickyAnim.AnimationCompleted = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e)
            {
                // The free Chicky becomes visible and hittable and loses the special trigger set
                // in Start.
                chicky.renderer.enabled = true;
                chicky.GetComponent<BoxCollider2D>().enabled = true;
                chicky.GetComponent<Movement>().DisableSpecialTrigger();
            };
        };

        creamSubAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
        {
            // Cream is placed at x 281.7292, flipped with FlipSprite(true), shown again and set to
            // Idle, because creamSubB played the whole climb and release.
            ForceShiftCharacterPosition(cream, 281.7292f);
            cream.GetComponent<Movement>().DisableSpecialTrigger();
            cream.GetComponent<Movement>().FlipSprite(true);

            cream.renderer.enabled = true;
            creamSubB.renderer.enabled = false;
            creamAnim.Play("Idle");

            // _chickyIsReleased makes OnSwitchPlayer toggle the hay's sorting order instead of the
            // hanging Chicky's idle clips. Every bench, plate and interaction button goes off,
            // leaving _button5 for the manhole.
            _chickyIsReleased = true;
            _isStandingOnBench = false;
            DisableAllBenchButtons();
            DisableAllPlateButtons();
            DisableInteractionButtons();
            _button5.GetComponent<HitButton>().SetCondition(true);
            _button8.GetComponent<HitButton>().SetCondition(false);
            FindObjectOfType<LookAtActiveChar>().enabled = true;

            ReinstateWithCheck();
            stageMaster.SetSwitchWithPlayback(true);

            Camera.main.GetComponent<CameraTracker>().enabled = true;
        };          
    }

    /// <summary>
    /// Clears the trigger first so LateUpdate does not call again. With the empty plate
    /// (PLATE_LIBRARY) Cream fills it; with any other library she turns left and drinks.
    /// </summary>
    void CheckTheCow()
    {
        _goToCowTrigger = false;

        if (cream.GetComponent<Movement>().GetLibrary() == Movement.PLATE_LIBRARY)
        {
            creamAnim.Play("GetMilkFromCow2");

			creamAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
			{
				creamAnim.AnimationEventTriggered = null;
				AudioController.Play("S7_CreamMilkCow");
			};

			creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
			{
				ReinstateWithCheck();
				creamAnim.AnimationCompleted = null;
			};

			// Milk state, plate sprite and carry library change as the clip starts, not when it
			// ends. _button4 goes off so a full plate is not milked again.
			_plateHasMilk = true;
            UpdatePlateSprite();
            _button4.GetComponent<HitButton>().SetCondition(false);
            cream.GetComponent<Movement>().SetLibrary(Movement.PLATEWITHMILK_LIBRARY);
        }

        else
        {
            // FlipSprite(false) with facingRight = true is the same pair PrePushTheBench sets for
            // a leftward push.
            if (cream.GetComponent<Movement>().IsFacingRight())
            {
                cream.GetComponent<Movement>().FlipSprite(false);
                cream.GetComponent<Movement>().facingRight = true;
            }

			creamAnim.Play("TurnLeft");
			creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
			{
				creamAnim.Play("GetMilkFromCow1");

				// The first event grants ACH4_03 and plays the drinking sound, then installs a
				// one-shot handler that plays CreamSelected on the next event.
				creamAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator h, tk2dSpriteAnimationClip i, int c)
				{
					settings.RewardAchievement("ACH4_03");

					creamAnim.AnimationEventTriggered = null;
					AudioController.Play("S7_CreamDrinkCowMilk");

					creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int g)
					{
						creamAnim.AnimationEventTriggered = null;
						AudioController.Play("CreamSelected");
					};
				};

				creamAnim.AnimationCompleted = delegate(tk2dSpriteAnimator j, tk2dSpriteAnimationClip p)
				{
					ReinstateWithCheck();
					creamAnim.AnimationCompleted = null;
				};
			};
        }
    }

    /// <summary>
    /// A bubble with positive x scale is still growing, showing or shrinking. Taps are ignored
    /// until it is back at zero, about 0.2 + 2.0 + 0.2 = 2.4 s after it started.
    /// </summary>
    void CowLooksAtHay()
    {
        if (leftCowStoryBubble.transform.localScale.x > 0f)
            return;

        tk2dSpriteAnimator leftCowAnim = leftCow.GetComponent<tk2dSpriteAnimator>();
        leftCowAnim.Play("S7_CowLookUp");
        // The cow pauses at the clip's first event and resumes only after the bubble has shrunk
        // away.
        leftCowAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
            leftCowAnim.Pause();
            leftCowAnim.AnimationEventTriggered = null;
        };

        LeanTween.scale(leftCowStoryBubble, Vector2.one, 0.2f).onComplete = delegate ()
        {
            LeanTween.scale(leftCowStoryBubble, Vector2.zero, 0.2f).setDelay(2.0f).onComplete = delegate ()
            {
                leftCowAnim.Resume();
            };
        };
    }

    /// <summary>
    /// Grows the calf's bubble in 0.2 s, holds it for 1.2 s and shrinks it in 0.2 s. Only then,
    /// about 1.6 s in, does it call ReinstateWithCheck.
    /// </summary>
    void CalfWantsMilk()
    {
        AudioController.Play("S7_CalfWantsMilk");
        LeanTween.scale(calfStoryBubble, Vector2.one, 0.2f).onComplete = delegate ()
        {
            LeanTween.scale(calfStoryBubble, Vector2.zero, 0.2f).setDelay(1.2f).onComplete = delegate ()
            {
                ReinstateWithCheck();
            };
        };
    }

    /// <summary>
    /// The outcome depends on _plateLocation and _plateHasMilk. Only PLATE_RIGHT and PLATE_MIDRIGHT
    /// bring the calf to the plate, and only a full plate at PLATE_MIDRIGHT opens the climb from
    /// the bench.
    /// </summary>
    void MilkForCalf()
    {
        // Random idle clips stop here. Every branch restarts them, either when its clip completes
        // or right away.
        calf.GetComponent<PlayAnimationAtRandom>().StopAllRandomAnimations();

        tk2dSpriteAnimator calfAnim = calf.GetComponent<tk2dSpriteAnimator>();

        if (_plateLocation == PLATE_RIGHT)
        {
            // Calf walks to the right plate and drinks happily
            if (_plateHasMilk)
            {
                calfAnim.Play("S7_CalfDrinkMilk");

                calfAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
                {
                    // The current frame's eventInt tells which step of the drink clip fired.
                    tk2dSpriteAnimationFrame frame = calfAnim.CurrentClip.GetFrame(calfAnim.CurrentFrame);

                    switch (frame.eventInt)
                    {
                        case 0:
                            AudioController.Play("S7_CalfWalk");
                            break;
                        case 1:
                            AudioController.Stop("S7_CalfWalk", 0.4f);
                            // Each drink adds one and checks the achievement. The third drink
                            // makes the count 3, which meets TIMES_NEEDED_TO_FEED_CALF and grants
                            // ACH4_02.
                            _feedCalfCount++;
                            UpdateAchievementCriteria(gameObject);
                            break;
                        case 2:
                            // The plate empties partway through the clip, at eventInt 2.
                            _plateHasMilk = false;
                            UpdatePlateSprite();
                            AudioController.Play("S7_CalfWalk");
                            break;
                        case 3:
                            AudioController.Stop("S7_CalfWalk", 0.4f);
                            calfAnim.AnimationEventTriggered = null;
                            break;
                    }
                };

                // _button4 reopens as soon as the drink starts, so the plate can be refilled at
                // the cow.
                _button4.GetComponent<HitButton>().SetCondition(true);
            }

            // Calf walks to the right plate but cannot drink
            else
            {
                calfAnim.Play("S7_CalfNoMilk");

                calfAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
                {
                    tk2dSpriteAnimationFrame frame = calfAnim.CurrentClip.GetFrame(calfAnim.CurrentFrame);

                    switch (frame.eventInt)
                    {
                        case 0:
                            AudioController.Play("S7_CalfWalk");
                            break;
                        case 1:
                            AudioController.Stop("S7_CalfWalk", 0.4f);
                            break;
                        case 2:
                            AudioController.Play("S7_CalfSadNoMilk");
                            break;
                        case 3:
                            AudioController.Play("S7_CalfWalk");
                            break;
                        case 4:
                            AudioController.Stop("S7_CalfWalk", 0.4f);
                            calfAnim.AnimationEventTriggered = null;
                            break;
                    }
                };
            }

			// This completion handler covers both right-slot clips, full and empty.
			calfAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
			{
				ReinstateWithCheck();
				calf.GetComponent<PlayAnimationAtRandom>().RestartRandomAnimations();
				calfAnim.AnimationCompleted = null;
			};
        }

        else if (_plateLocation == PLATE_MIDRIGHT)
        {
            // Calf walks to the bench and encounters Cream+Milk
            if (_plateHasMilk)
            {
                calfAnim.Play("S7_CalfWalkLoop");
                // The event handler and the tween's onComplete both capture skipThis. It becomes
                // true once the calf's tween reaches x 495.4769.
                bool skipThis = false;

                // The plate is marked empty and _button4 reopened at once, but the plate sprite
                // updates only when the clip completes.
                _plateHasMilk = false;
                _button4.GetComponent<HitButton>().SetCondition(true);

                calfAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) 
                {
                    tk2dSpriteAnimationFrame frame = calfAnim.CurrentClip.GetFrame(calfAnim.CurrentFrame);

                    switch (frame.eventInt)
                    {
                        case 0:
                            AudioController.Play("S7_CalfWalk");
                            break;

                        // Calf bumps into Cream and Bench, calling forth Cream
                        case 1:
                            // Each eventInt 1 before the tween finishes starts a 5.15 s moveX
                            // tween, and eventInt 2 jumps back to frame 73 so the walk loops. Once
                            // skipThis is true, eventInt 1 jumps to frame 89 and eventInt 2 no
                            // longer loops, so the clip can reach its end.
                            if (!skipThis)
                            {
                                LeanTween.moveX(calf, 495.4769f, 5.15f).onComplete = delegate()
                                {
                                    skipThis = true;
                                };
                            }

                            else
                                calfAnim.PlayFromFrame("S7_CalfWalkLoop", 89);
                            break;

                        // Calf turns around and walks away, happy at having milk
                        case 2:
                            if (!skipThis)
                                calfAnim.PlayFromFrame("S7_CalfWalkLoop", 73);
                            break;

                        // To ensure seamless walking SFX
                        case 3:
                            AudioController.Stop("S7_CalfWalk", 0.4f);
                            calfAnim.AnimationEventTriggered = null;
                            break;
                    }
                };

                calfAnim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) 
                {
                    // The _button1 and _button2 objects are deactivated, so the calf can no longer
                    // be climbed from the floor or asked for milk. _button7 becomes the way onto
                    // the calf.
                    UpdatePlateSprite();
                    ReinstateWithCheck();
                    calfAnim.AnimationCompleted = null;

                    // Enable possibility of climbing the calf from the bench
                    _button1.GetComponent<HitButton>().SetCondition(false);
                    _button2.GetComponent<HitButton>().SetCondition(false);
                    _button1.SetActive(false);
                    _button2.SetActive(false);
                    _button3.GetComponent<HitButton>().SetCondition(false);
                    _button7.GetComponent<HitButton>().SetCondition(true);
                    DisableAllPlateButtons();
                };
            }

            // Calf walks to the bench and calls for Cream; Cream doesn't show because plate is empty
            else
            {
                // An empty plate at this slot only shows the request bubble. The left and mid-left
                // slots below do the same.
                CalfWantsMilk();
                calf.GetComponent<PlayAnimationAtRandom>().RestartRandomAnimations();
            }
        }

        // Calf feels sad and does nothing
        else
        {
            CalfWantsMilk();
            calf.GetComponent<PlayAnimationAtRandom>().RestartRandomAnimations();
        }
    }
  
    /// <summary>
    /// Hides Cream and plays the reach on creamSubA, then restores Cream's renderer on completion.
    /// </summary>
    void TryToReachForChicky()
    {
        tk2dSpriteAnimator creamSubAnim = creamSubA.GetComponent<tk2dSpriteAnimator>();

        cream.renderer.enabled = false;
        creamSubA.renderer.enabled = true;
        creamSubAnim.Play("TryToReachChicky");
		AudioController.Play("S7_CreamJumpCannotReach");

        creamSubAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
        {
            cream.renderer.enabled = true;
            creamSubA.renderer.enabled = false;
            ReinstateWithCheck();
            creamSubAnim.AnimationCompleted = null;
        };
    }

    /// <summary>
    /// Pauses Cream at the clip's first event and opens the rope puzzle. SetRopePuzzleOutcome
    /// resumes the paused clip, directly on failure or through PuzzleSuccess.
    /// </summary>
    void DoPuzzle()
    {
        creamAnim.Play("S7_DoPuzzle");
        
        creamAnim.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
			AudioController.Play("S7_GrabRope");
            creamAnim.Pause();
            creamAnim.AnimationEventTriggered = null;
            StartRopePuzzle();
        };
    }

    void PuzzleSuccess()
    {
        creamAnim.Resume();

        tk2dSpriteAnimator hangingHayAnim = hangingHay.GetComponent<tk2dSpriteAnimator>();
        leftCow.GetComponent<PlayAnimationAtRandom>().StopAllRandomAnimations();
		AudioController.Play("S7_HayDrop");
        
        hangingHayAnim.Play("S7_HangingHayDrop");
        hangingHayAnim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
        {
            // Children with zero or one child of their own are shown and made to fall; any with
            // more are skipped.
            foreach (Transform child in floatingHayParent)
            {
                if (child.childCount > 1)
                    continue;

                else
                {
                    child.renderer.enabled = true;
                    child.GetComponent<tk2dSpriteAnimator>().Play("S7_HangingHayPieceFall");
                }
            }

			AudioController.Play("S7_CowNotice");
            leftCow.GetComponent<tk2dSpriteAnimator>().Play("S7_CowTurn");

            // When the cow's turn ends, the separate head and body objects take over and leftCow
            // is destroyed. Unity's Destroy is deferred to the end of the frame, so the rest of
            // this handler still runs, and it calls Reinstate rather than ReinstateWithCheck.
            leftCow.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate (tk2dSpriteAnimator g, tk2dSpriteAnimationClip h)
            {
                leftCowHead.renderer.enabled = true;
                leftCowBody.renderer.enabled = true;
                leftCowHead.GetComponent<tk2dSpriteAnimator>().Play();
                leftCowHead.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator i, tk2dSpriteAnimationClip d)
                {
                    leftCowHead.GetComponent<PlayAnimationAtRandom>().enabled = true;
                    leftCowHead.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
                };

                UnityEngine.Object.Destroy(leftCow);
                Reinstate();
            };

            hangingHayAnim.AnimationEventTriggered = null;
        };

        hangingHayRope.GetComponent<tk2dSpriteAnimator>().Play("S7_HangingHayRope");

        // _puzzleSolved keeps SetUpperBenchButtonsAtCurrentLocation from re-enabling _p1Puzzle.
        // The cow button opens, and the cow-looks-at-hay hotspot is turned off and deactivated.
        _puzzleSolved = true;
        _button4.GetComponent<HitButton>().SetCondition(true);
        _button9.GetComponent<HitButton>().SetCondition(false);
        _button9.SetActive(false);
        _p1Puzzle.GetComponent<HitButton>().SetCondition(false);
    }

    /// <summary>
    /// Uses the current player's movement and anim. If the player is not facing right, the sprite
    /// is flipped and TurnRight plays first; LiftTheManhole then replaces that completion handler
    /// with its own.
    /// </summary>
    void PrepareToLiftManhole()
    {
        if (!movement.IsFacingRight())
        {
            movement.FlipSprite(false);
            anim.Play("TurnRight");
            anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
            {
                LiftTheManhole();
            };
        }

        else
            LiftTheManhole();
    }

    void LiftTheManhole()
    {
        // Cream's clip plays lift and drop sounds on eventInt 0 and 1. Any other player's clip
        // plays the cannot-lift sound on each of its first two events.
        anim.Play("LiftManhole");

        if (anim == creamAnim)
        {
            anim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
            {
                tk2dSpriteAnimationFrame frame = anim.CurrentClip.GetFrame(anim.CurrentFrame);

                switch (frame.eventInt)
                {
                    case 0:
                        AudioController.Play("S7_LiftManhole");
                        break;
                    case 1:
                        AudioController.Play("S7_DropManhole");
                        anim.AnimationEventTriggered = null;
                        break;
                }
            };
        }

        else
        {
            anim.AnimationEventTriggered = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c)
            {
                AudioController.Play("S7_ChickyCannotLiftManhole");

                anim.AnimationEventTriggered = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e, int g)
                {
                    AudioController.Play("S7_ChickyCannotLiftManhole");
                    anim.AnimationEventTriggered = null;
                };
            };
        }

        // While Chicky tries, the manhole renderer is hidden; for Cream the sprite switches to
        // Manhole_open. Both paths show the renderer again on completion.
        if (player == chicky)
            manhole.renderer.enabled = false;
        else
            manhole.GetComponent<tk2dSprite>().SetSprite("Manhole_open");

        anim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
        {
            // After Cream lifts it, she cannot move, switching is off, _button5 goes off and
            // _button6 opens the exit. Chicky just returns to Idle.
            if (player == cream)
            {
                movement.SetCanMove(false);
                stageMaster.SetSwitchWithPlayback(false);

                _button5.GetComponent<HitButton>().SetCondition(false);
                _button6.GetComponent<HitButton>().SetCondition(true);
            }

            else
                anim.Play("Idle");

            ReinstateWithCheck();
			manhole.renderer.enabled = true;

            anim.AnimationCompleted = null;
        };
    }

    /// <summary>
    /// Both triggers are cleared first so LateUpdate stops calling this. Chicky exits first,
    /// turning right first if needed, then Cream, then the cutscene; each handler clears itself
    /// after scheduling the next step.
    /// </summary>
    void ExitThroughTheManhole()
    {
        _goToManholeTrigger = false;
        _goToManholeTriggerForChicky = false;

        if (chicky.GetComponent<Movement>().IsFacingRight())
        {
            chickyAnim.Play("ExitManhole");
            chickyAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
            {
                creamAnim.Play("ExitManhole");

                creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator c, tk2dSpriteAnimationClip d)
                {
                    creamAnim.AnimationCompleted = null;
                    PlayCutsceneAfterManhole();
                };
                chickyAnim.AnimationCompleted = null;
            };
        }

        else
        {
            chicky.GetComponent<Movement>().FlipSprite(false);
            chickyAnim.Play("TurnRight");
            chickyAnim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
            {
                chickyAnim.Play("ExitManhole");
                chickyAnim.AnimationCompleted = delegate (tk2dSpriteAnimator e, tk2dSpriteAnimationClip g)
                {
                    creamAnim.Play("ExitManhole");

                    creamAnim.AnimationCompleted = delegate (tk2dSpriteAnimator c, tk2dSpriteAnimationClip d)
                    {
                        creamAnim.AnimationCompleted = null;
                        PlayCutsceneAfterManhole();
                    };

                    chickyAnim.AnimationCompleted = null;
                };
            };
        }
    }

    /// <summary>
    /// Camera tracking is turned off before the camera is moved by hand. The shade fades to 1 over
    /// 0.5 s; once it covers the screen, the camera jumps to 35 units right of the cutscene, the
    /// clip plays with LoadNextLevel subscribed to its stop, music stops over 1 s, and the shade
    /// fades back to 0 after a 0.3 s delay.
    /// </summary>
    void PlayCutsceneAfterManhole()
    {
        Camera.main.GetComponent<CameraTracker>().enabled = false;
        ToneDownBGM();

        LeanTween.value(shader, ShadeFader, 0f, 1f, 0.5f).onComplete = delegate ()
        {
            Camera.main.transform.position = new Vector3(manholeCutscene.transform.position.x + 35, Camera.main.transform.position.y, Camera.main.transform.position.z);
            manholeCutscene.play();
            manholeCutscene.on_stop_play += LoadNextLevel;

			AudioController.Play("S7C_FallIntoSewer", 1f, 1.5f);
			AudioController.StopMusic(1f);

			LeanTween.value(shader, ShadeFader, 1, 0f, 0.5f).setDelay(0.3f);
        };
    }

	/// <summary>
	/// Unsubscribes first, so a later stop of the clip does not call it again. Chapter5 is written
	/// as Unlocked and PlayerPrefs saved before MainMenu loads.
	/// </summary>
	void LoadNextLevel(GAFMovieClip _Clip)
	{
		manholeCutscene.on_stop_play -= LoadNextLevel;

        PlayerPrefs.SetString("Chapter5", "Unlocked");
        PlayerPrefs.Save();

		GameObject.Instantiate(Resources.Load("Prefabs/TemporaryTransitionHelper"));
		LoadLevel("MainMenu");
	}

    // GENERAL
    void SetBenchLocation(int location)
    {
        _benchLocation = location;
    }

    /// <summary>
    /// Example: with the bench at BENCH_RIGHT, only names containing "B3" receive status, and every
    /// other lower bench button is set false.
    /// </summary>
    void SetLowerBenchButtonsAtCurrentLocation(bool status)
    {
        string phrase = string.Empty;

        // These phrases match parts of bench button names. Buttons whose name contains the phrase
        // get status, all others are turned off. If _benchLocation holds another value, phrase
        // stays empty and every name matches.
        switch (_benchLocation)
        {
            case BENCH_LEFT:
                phrase = "B1";
                break;
            case BENCH_MID:
                phrase = "B2";
                break;
            case BENCH_RIGHT:
                phrase = "B3";
                break;
        }

        foreach (GameObject btn in benchButtons)
        {
            if (btn.name.Contains(phrase))
                btn.GetComponent<HitButton>().SetCondition(status);
            else
                btn.GetComponent<HitButton>().SetCondition(false);
        }
    }

    /// <summary>
    /// Only the current slot's upper buttons change; those of the other slots keep their
    /// conditions.
    /// </summary>
    void SetUpperBenchButtonsAtCurrentLocation(bool status)
    {
        switch (_benchLocation)
        {
            case BENCH_LEFT:
                _p1Down.GetComponent<HitButton>().SetCondition(status);
                if (!_puzzleSolved)
                    _p1Puzzle.GetComponent<HitButton>().SetCondition(status);
                break;
            case BENCH_MID:
                _p2Down.GetComponent<HitButton>().SetCondition(status);
                break;
            case BENCH_RIGHT:
                _p3Down.GetComponent<HitButton>().SetCondition(status);
                _p3Action.GetComponent<HitButton>().SetCondition(status);
                break;
        }
    }

    /// <summary>
    /// Buttons whose name contains the slot number get status, and every other plate button gets
    /// the opposite. Example: _plateLocation 3 with status true enables names containing "3" and
    /// disables the rest.
    /// </summary>
    void SetPlateButtonAtCurrentLocation(bool status)
    {
        foreach (GameObject btn in plateButtons)
        {
            if (btn.name.Contains(_plateLocation.ToString()))
                btn.GetComponent<HitButton>().SetCondition(status);
            else
                btn.GetComponent<HitButton>().SetCondition(!status);
        }
    }

    void EnablePlateButton()
    {
        SetPlateButtonAtCurrentLocation(true);
    }

    void DisableAllPlateButtons()
    {
        foreach (GameObject btn in plateButtons)
            btn.GetComponent<HitButton>().SetCondition(false);
    }

    void EnableBenchButtons()
    {
        SetLowerBenchButtonsAtCurrentLocation(true);
    }

    /// <summary>
    /// Unlike SetLowerBenchButtonsAtCurrentLocation, this ignores the bench slot and clears all
    /// seven lower buttons.
    /// </summary>
    void DisableAllBenchButtons()
    {
        foreach (GameObject btn in benchButtons)
            btn.GetComponent<HitButton>().SetCondition(false);
    }

    /// <summary>
    /// Covers only _button1, _button2, _button3 and _button9; the other hotspots are set one by one
    /// elsewhere.
    /// </summary>
    void EnableInteractionButtons()
    {
        _button1.GetComponent<HitButton>().SetCondition(true);
        _button2.GetComponent<HitButton>().SetCondition(true);
        _button3.GetComponent<HitButton>().SetCondition(true);
        _button9.GetComponent<HitButton>().SetCondition(true);
    }

    void DisableInteractionButtons()
    {
        _button1.GetComponent<HitButton>().SetCondition(false);
        _button2.GetComponent<HitButton>().SetCondition(false);
        _button3.GetComponent<HitButton>().SetCondition(false);
        _button9.GetComponent<HitButton>().SetCondition(false);
    }

    /// <summary>
    /// Plays Cream's put-down or pick-up clip when control leaves or returns while she carries the
    /// plate. It does not change her carry library, _plateLocation or the plate object.
    /// </summary>
    void OnSwitchPlayer(GameObject newPlayer)
    {
        if (cream.GetComponent<Movement>().GetLibrary() == Movement.PLATE_LIBRARY)
        {
            if (newPlayer == chicky)
                creamAnim.Play("PlatePutDown");
            else
                creamAnim.Play("PlatePickUp");
        }

        else if (cream.GetComponent<Movement>().GetLibrary() == Movement.PLATEWITHMILK_LIBRARY)
        {
            if (newPlayer == chicky)
                creamAnim.Play("PlatePutDownWithMilk");
            else
                creamAnim.Play("PlatePickUpWithMilk");
        }

        // Before the release, the hanging Chicky's random clips stop while Chicky is selected and
        // restart for Cream. After it, the hay sits at sorting order 9 for Chicky and 6 for Cream,
        // the value PlayPrologue set.
        if (!_chickyIsReleased)
        {
            if (newPlayer == chicky)
                hangingChicky.GetComponent<PlayAnimationAtRandom>().StopAllRandomAnimations();
            else
                hangingChicky.GetComponent<PlayAnimationAtRandom>().RestartRandomAnimations();
        }

        else
        {
            if (newPlayer == chicky)
                hay.GetComponent<tk2dSprite>().SortingOrder = 9;
            else
                hay.GetComponent<tk2dSprite>().SortingOrder = 6;
        }
    }

    /// <summary>
    /// Enables the middle-slot bench buttons, matching the starting BENCH_MID, plus _button3, and
    /// turns _reinstateWithHandler on.
    /// </summary>
    public void SetPrologueEndSettings()
    {
        _p2Left.GetComponent<HitButton>().SetCondition(true);
        _p2Right.GetComponent<HitButton>().SetCondition(true);
        _p2Up.GetComponent<HitButton>().SetCondition(true);
        _button3.GetComponent<HitButton>().SetCondition(true);
        _reinstateWithHandler = true;
    }

    void UpdatePlateSprite()
    {
        plate.GetComponent<tk2dSprite>().SetSprite(_plateHasMilk ? "Plate_WithMilk" : "Plate");
    }

    /// <summary>
    /// Each plate button's Mark child shows DropPlate while Cream carries the plate, and Plate
    /// otherwise.
    /// </summary>
    void UpdatePlateButtonSprites(bool setSpriteAsPutDown)
    {
        if (setSpriteAsPutDown)
        {
            foreach (GameObject btn in plateButtons)
                btn.transform.FindChild("Mark").GetComponent<tk2dSprite>().SetSprite("DropPlate");
        }

        else
        {
            foreach (GameObject btn in plateButtons)
                btn.transform.FindChild("Mark").GetComponent<tk2dSprite>().SetSprite("Plate");
        }
    }
        
    /// <summary>
    /// Checks IsPlaying first so repeated calls do not stack copies of the sound.
    /// </summary>
    public void PlayChickyStruggleInRopeSFX()
    {
        if (!AudioController.IsPlaying("S7_ChickyStruggleInRope"))
            AudioController.Play("S7_ChickyStruggleInRope");
    }

    /// <summary>
    /// MilkForCalf calls this with this object after each drink. When either fly is the source,
    /// both flies are checked together, so ACH4_04 needs both dead.
    /// </summary>
    public override void UpdateAchievementCriteria(GameObject source)
    {
        if (source == gameObject)
        {
            if (_feedCalfCount >= TIMES_NEEDED_TO_FEED_CALF)
                settings.RewardAchievement("ACH4_02");
        }

        else if (source == fly1 || source == fly2)
        {
            if (fly1.GetComponent<S7Flies>().IsDead() && fly2.GetComponent<S7Flies>().IsDead())
                settings.RewardAchievement("ACH4_04");
        }
    }

    /// <summary>
    /// Clears scene and inherited references when the component is destroyed. The button fields,
    /// the two lists, ropePuzzle and manholeJumpPoint keep their values.
    /// </summary>
    void OnDestroy()
    {
        creamSubA = null;
        creamSubB = null;

        rightCow = null;
        leftCow = null;
        leftCowHead = null;
        leftCowBody = null;
        leftCowStoryBubble = null;
        calf = null;
        calfStoryBubble = null;
        hangingHay = null;
        hangingHayRope = null;
        floatingHayParent = null;
        hay = null;
        plate = null;
        bench = null;

        manhole = null;
        fly1 = null;
        fly2 = null;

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

        hangingChicky = null;
        hangingChickyAnim = null;
        chicky = null;
        cream = null;
        chickyAnim = null;
        creamAnim = null;
        creamSub = null;
        houseCrack = null;
        manholeCutscene = null;
    }
}
