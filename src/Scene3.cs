/*
 * Runs the third scene's interactions. Start loads two puzzle levels additively, caches tagged
 * objects, the shader object and the main camera's children, then a coroutine plays the entry clip
 * and unblocks input. Each tap blocks input, walks the player toward the tapped object and queues
 * it; LateUpdate runs the queued action once walking stops, choosing the hen talk, a puzzle or the
 * exit by object name. The puzzles report back through SetMakeupPuzzleOutcome and
 * SetUnblockPuzzleOutcome, which fade the shader back and restore the scene camera. The flag
 * fields and colorCode decide which hen sequence plays, and each sequence chains its steps by
 * replacing AnimationCompleted handlers one after another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Scene3 : InteractionBase {
	// GameObjects
	public GameObject brokenEggShells, unblockPuzzle, makeupPuzzle, hatchingHenEggs;
	public GAFMovieClip creamHatchCutscene;

	//Animation names
	string eggAnimation = "FoundEggTellStoryAll", henAnimation = "S3_HatchingHenAll", henAcceptAnimation = "S3_HatchingHenAccept";
			
	// Trigger-animation-related booleans
	public bool _hatchingHenAgrees, _agreeToHatch, _talkToSisTrigger, _eggMissingShownTrigger;

	// Integers
	public int colorCode;
	
	// GameObjects
	GameObject[] changeList;
	
	// Camera-switcher-related variables
	GameObject mainCam;
	List<Transform> cameraHolder;
	
	// NOTE: Do not remove or edit this method.
	void Start () {
		
		//First, you need to call all puzzles that will be utilized in this scene
		//so that their scripts are computed first.
		//After calling it, you can turn them off so that they'll be hidden from the game.

		Application.LoadLevelAdditive("Puzzle1");
		// Both puzzle levels are added to this scene so that Puzzle1, Puzzle3 and the
		// PuzzleContainer-tagged object can later be found when a puzzle starts.
		Application.LoadLevelAdditive("Puzzle3");

		AudioController.PlayMusic("SA_Background");

		// This only finds objects that are active at this moment.
		changeList = GameObject.FindGameObjectsWithTag("ToBeChanged");

		cameraHolder = new List<Transform>();
		mainCam = Camera.main.gameObject;

		// Iterating a Transform yields only its direct children, so cameraHolder receives the main
		// camera's immediate children.
		foreach (Transform child in mainCam.transform) {
			if (child.IsChildOf(mainCam.transform)) {
				cameraHolder.Add(child);
			}
		}
		// NOTE: Kindly do not add Debug.Log methods in every frame, as it will greatly affect the CPU performance
		//       and eventually the game's performance and submission outcome.
		
		foreach (GameObject changeable in changeList) {
			// Every ShadeFader tween in this class runs on the object matched here.
			if (changeable.name.Equals(SHADER)) {
				shader = changeable;
			}
		}
		
		// AN ESSENTIAL COMPONENT FOR ASYNCHROUNOUS LOADING
		gameObject.AddComponent<Scene3PersistentLoader>();
		
		// Stays false until PlayFallDown sets it at the end of the hatch sequence.
		_reinstateWithHandler = false;
		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
		StartCoroutine(Begin());
	}
	
	/// <summary>
	/// Waits half a second, starts the ambience and plays EnterHouse. Input is unblocked only when
	/// that clip ends, and the handler then clears itself so later clips on anim do not unblock
	/// again.
	/// </summary>
	private IEnumerator Begin() {
		
		yield return new WaitForSeconds(0.5f);
		AudioController.Play("S3_Ambience", 0.7f, 0.0f, 0.0f);
		
		anim.Play("EnterHouse");
		
		anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			blocker.Unblock();
			anim.AnimationCompleted = null;
		};
		
		yield return null;
	}
	
	void LateUpdate () {

		// Checked every frame until the player first passes x = -300. The flag then stops the
		// guide from replaying.
		if (!_eggMissingShownTrigger) {
			if (player.transform.position.x > -300f) {
				ShowEggMissing();
				_eggMissingShownTrigger = true;
			}
		}
		
		// Per-Frame-Methods
		if (_queueIsPresent && !movement.IsWalking()) {
			_queueIsPresent = false;
			ExecuteQueue(_interactionQueue);
		}
	}
	
	// NOTE: Do not remove or edit this method.
	// This is a function that scans for a tap.
	public override void Tap(GameObject source) {
		//while player is walking, make sure he cannot click on screen.
		blocker.BlockAllInput();
		
		// Toggles visibility in the game.
		HideFloorButtonsOnLevel(movement.GetFloorLevel());
		
		//make sure the UI for the navigation wont show up anymore.
		UI_Handler.SetVisible(false);
		
		// The "TheseTwoAreNear" method prevents the sprite from being flipped again if the source
		// destination is just in front of the player.
		if (!source.name.Equals("1F_EM1") && !TheseTwoAreNear(movement.GetDestination(), source, 10f)) {
			// No move happens for the hen (1F_EM1) or when the current destination is already
			// within 10 units. In both cases the queue runs on the next LateUpdate in which the
			// player is not walking.
			MovePlayerTo(source.transform.position.x);
		}
		
		// The object is queued whether or not a move was started.
		_queueIsPresent = true;
		_interactionQueue = source;
	}
	
	//Method for queueing
	void ExecuteQueue(GameObject source) {
		// Names other than these four fall through with no action.
		if (source.name.Equals("1F_EM1")) {
			TalkToHatchingHen();
		} else if (source.name.Equals("1F_EM2")) {
			StartMakeupPuzzle();
		} else if (source.name.Equals("1F_EM3")) {
			StartUnblockPuzzle();
		} else if (source.name.Equals("Exit")) {
			// The chapter unlock is written and saved before the main menu loads, so it is stored
			// before this scene goes away.
			PlayerPrefs.SetString("Chapter2", "Unlocked");
			PlayerPrefs.Save();
			Instantiate(Resources.Load("Prefabs/TemporaryTransitionHelper"));
			LoadLevel("MainMenu");
		}
	}
	
	private void StartMakeupPuzzle() {
		ActivatePuzzle();
		
		// Tweens the shader from 0 to 0.5 over 0.5 s to dim the scene. Both outcome methods fade
		// it from 0.5 back to 0.
		LeanTween.value(shader, ShadeFader, 0.0f, 0.5f, 0.5f);
		// The root of Puzzle3's hierarchy is kept so that SetMakeupPuzzleOutcome can hand the same
		// object back to SetCameraToSceneCamera.
		makeupPuzzle = FindObjectOfType<Puzzle3>().transform.root.gameObject;
		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToPuzzleCamera(makeupPuzzle);
		FindObjectOfType<Puzzle3>().Begin();
	}
	
	private void StartUnblockPuzzle() {
		ActivatePuzzle();
		
		// The player's sprite is flipped only once the dim has finished.
		LeanTween.value(shader, ShadeFader, 0.0f, 0.5f, 0.5f).onComplete = delegate() {
			movement.FlipSprite(false);
		};
		// Kept so that a successful outcome can destroy the puzzle container.
		unblockPuzzle = GameObject.FindGameObjectWithTag("PuzzleContainer");
		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToPuzzleCamera();
		FindObjectOfType<Puzzle1>().Begin();
	}
	
	public void SetMakeupPuzzleOutcome(int option) {
		// Options 1 to 3 set the egg library code and colorCode to the option's own number, while
		// option 4 uses library 9 with colorCode 0. For example, option 2 gives library 2 and
		// colorCode 2, so the hen sequence later plays the blue add-on clips. Any other value
		// changes neither, but the fade and camera restore below still run.
		switch(option) {
		case 1:
			player.GetComponent<EggAddOnMovement>().SetEggLibraryByCode(1);
		
			// As written here, this variable is used for animation-playing
			// when interacting with the Hatching Hen.
			colorCode = 1;
			break;
		case 2:
			player.GetComponent<EggAddOnMovement>().SetEggLibraryByCode(2);
		
			// As written here, this variable is used for animation-playing
			// when interacting with the Hatching Hen.
			colorCode = 2;
			break;
		case 3:
			player.GetComponent<EggAddOnMovement>().SetEggLibraryByCode(3);
		
			// As written here, this variable is used for animation-playing
			// when interacting with the Hatching Hen.
			colorCode = 3;
			break;
		case 4:
			player.GetComponent<EggAddOnMovement>().SetEggLibraryByCode(9);
		
			// NOTE: DO NOT CHANGE THE COLORCODE TO 4! If you do, you will encounter
			// unpredictable errors. Only change the colorCode if you are going for options
			// 1, 2, or 3 only.
			colorCode = 0;
			ReinstateWithCheck();
			break;
		default:
			break;
		}
		
		// Cancels any fade still running on the shader so that the opening dim cannot overlap the
		// closing fade.
		if (LeanTween.isTweening(shader)) {
			LeanTween.cancel(shader);
		}
		
		// Fades from 0.5 back to 0 over 0.5 s, then restores control.
		LeanTween.value(shader, ShadeFader, 0.5f, 0.0f, 0.5f).onComplete = delegate() {
			ReinstateWithCheck();
		};
		
		// Uses the same root that StartMakeupPuzzle stored.
		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToSceneCamera(makeupPuzzle);
		DeactivatePuzzle();
	}
	
	public void SetUnblockPuzzleOutcome(bool success) {
		DeactivatePuzzle();
		
		stageMaster.GetComponent<PuzzleCameraChanger>().SetCameraToSceneCamera();
		
		if (success) {
			// Playing and then stopping the clip leaves the player posed on its first frame during
			// the fade. TalkToEgg plays the clip for real afterwards.
			anim.Play(eggAnimation);
			anim.StopAndResetFrame();
		}
		
		if (LeanTween.isTweening(shader)) {
			LeanTween.cancel(shader);
		}
		LeanTween.value(shader, ShadeFader, 0.5f, 0.0f, 0.5f).onComplete = delegate() {
			// On success, the egg story starts, the 1F_EM3 button is hidden and the puzzle
			// container is destroyed, so the puzzle cannot be entered again. On failure, only
			// control is restored and the puzzle remains.
			if (success) {
				TalkToEgg();
				foreach (HitButton floorButton in firstFloorButtons) {
					if (floorButton.name.Equals("1F_EM3")) {
						floorButton.gameObject.SetActive(false);
					}
				}
				DestroyImmediate(unblockPuzzle);
				unblockPuzzle = null;
			} else {
				ReinstateWithCheck();
			}
		};
		
		// SleepingEgg is hidden at once, before the fade finishes. It is found through the cached
		// changeList.
		if (success) {
			foreach (GameObject changeable in changeList) {
				if (changeable.name.Equals("SleepingEgg")) {
					changeable.SetActive(false);
				}
			}
		}
	}
	
	// Animation Decider
	void AnimationDecider(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {
		// Receives events only for frames whose triggerEvent flag is set, as TalkToEgg and
		// WakeHatchingHen do. Those frame indices must match the cases here.
		if (clip.name.Equals(eggAnimation)) {
			switch(frameNo) {
			case 14:
			case 23:
				AudioController.Play("EggBounce", 1.0f, 0.0f, 0.0f);
				break;
			case 37:
				PlayEmoticon("Emoticon1", "E_Question");
				AudioController.Play("S3_TellStoryToSister", 1.0f, 0.0f, 0.0f);
				break;
			case 85:
				TellSisMamaIsKidnapped();
				break;
			case 290:
				PlayEmoticon("Emoticon1", "E_Question");
				break;
			default:
				break;
			} // End of frame-decider switch
		} else if (clip.name.Equals(henAnimation)) {
			switch(frameNo) {
			case 29:
				PlayEmoticon("Emoticon2", "E_Question");
				break;
			case 76:
				PlayEmoticon("Emoticon3", "E_RequestHatch");
				break;
			case 148:
				PlayEmoticon("Emoticon2", "E_No");
				break;
			default:
				break;
			}
		} else if (clip.name.Equals(henAcceptAnimation)) {
			// Runs on any event from the accept clip; WakeHatchingHen flags frame 55. It swaps the
			// egg to library 9 and plays RequestHatchGetIn, clearing anim's completion handler.
			player.GetComponent<EggAddOnMovement>().SetEggLibraryByCode(9);
			anim.Play("RequestHatchGetIn");
			anim.AnimationCompleted = null;
		}
	}
	
	private void ShowEggMissing() {
		// Input stays blocked and the player stays stopped until the guide clip completes. Any
		// event on that clip plays the sound.
		blocker.BlockAllInput();
		player.GetComponent<Movement>().StopInPlace();
		anim.Play("LookUp");
		foreach (GameObject animation in animations) {
			if (animation.name.Equals("EggMissingGuide")) {
				GameObject target = animation;
				target.GetComponent<tk2dSpriteAnimator>().Play();
				target.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
					AudioController.Play("S1_EggMissing", 1.0f, 0.0f, 0.0f);
				};
				target.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
					target.renderer.enabled = false;
					target.SetActive(false);
					anim.Play("LookDown");
					blocker.Unblock();
				};
			}
		}
	}
	
	private void TalkToHatchingHen() {
		// Before the egg story, the hen only wakes, and control returns after LookDown completes.
		if (!_hatchingHenAgrees) {
			AudioController.Play("S1_HatchingHenAwake", 1.0f, 0.0f, 0.0f);
			anim.Play("LookUp");
			foreach (GameObject animation in animations) {
				if (animation.name.Equals("HatchingHen")) {
					animation.GetComponent<tk2dSpriteAnimator>().Play("S1_HatchingHenAwake");
					animation.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
						anim.Play("LookDown");
						anim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d) {
							anim.AnimationCompleted = null;
							ReinstateWithCheck();
						};
					};
				}
			}
		} else {
			// colorCode 1 latches agreement, so the accept path runs on this tap and on every
			// later one.
			if (colorCode == 1) {
				_agreeToHatch = true;
			}
			if (_agreeToHatch) {
				WakeHatchingHen();
			} else {
				// On refusal, the makeup puzzle button is re-enabled so the player can pick
				// another color.
				WakeHatchingHen();
				foreach (HitButton floorButton in firstFloorButtons) {
					if (floorButton.name.Equals("1F_EM2")) {
						floorButton.SetCondition(true);
					}
				}
			}
		}
	}
	
	private void TalkToEgg() {
		_talkToSisTrigger = false;
		
		// Turns the player to face right before the story clip.
		if (!player.GetComponent<Movement>().IsFacingRight()) {
			player.GetComponent<Movement>().FlipSprite(false);
		}
		
		anim.Play(eggAnimation);
		anim.AnimationEventTriggered = AnimationDecider;
		
		// Event trigger - frame 37
		tk2dSpriteAnimationFrame frame1_tellsisstory = anim.CurrentClip.GetFrame(37);
		frame1_tellsisstory.triggerEvent = true;
		
		// Event trigger - frame 85
		tk2dSpriteAnimationFrame frame2_mamaiskidnapped = anim.CurrentClip.GetFrame(85);
		frame2_mamaiskidnapped.triggerEvent = true;
		
		// Event trigger - frame 290
		tk2dSpriteAnimationFrame frame3_stopsadskip = anim.CurrentClip.GetFrame(290);
		frame3_stopsadskip.triggerEvent = true;

		// When the story ends, the player switches to the push-egg library and speed, and
		// _hatchingHenAgrees is set so the next hen tap goes to WakeHatchingHen. The 1F_EM3 button
		// is also switched off.
		anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			MoveSpeedData movespeedCheck = new MoveSpeedData();
			
			player.GetComponent<Movement>().SetLibrary(Movement.PUSHEGG_LIBRARY);
			player.GetComponent<Movement>().SetSpeed(movespeedCheck.GetPushEggMoveSpeed());
			
			anim.AnimationCompleted = null;
			
			CustomLogger.Log("You may now speak to the Hatching Hen.");
			
			_hatchingHenAgrees = true;
			foreach (HitButton floorButton in firstFloorButtons) {
				if (floorButton.name.Equals("1F_EM3")) {
					floorButton.SetCondition(false);
				}
			}
			ReinstateWithCheck();
		};
	}
	
	private void PlayEmoticon(string gameObjectName, string clipName) {
		// Re-queries the tag instead of using changeList, so only objects active now are found.
		// Every child scales up to full size in 0.2 s, and each child that has an animator plays
		// the clip.
		GameObject[] items = GameObject.FindGameObjectsWithTag("ToBeChanged");
		tk2dSpriteAnimator emoticonAnimator = null;
		foreach (GameObject item in items) {
			if (item.name.Equals(gameObjectName)) {
				for (int i = 0; i < item.transform.childCount; i++) {
					LeanTween.scale(item.transform.GetChild(i).gameObject, Vector3.one, 0.2f);
					tk2dSpriteAnimator childAnimator = item.transform.GetChild(i).GetComponent<tk2dSpriteAnimator>();
					if (childAnimator != null) {
						emoticonAnimator = childAnimator;
						emoticonAnimator.Play(clipName);
					}
				}
			}
		}
		// emoticonAnimator holds the last child animator found, and is null if no child of a
		// matching object has one; the hide tween waits 0.5 s after the clip ends.
		emoticonAnimator.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			foreach (GameObject item in items) {
				if (item.name.Equals(gameObjectName)) {
					for (int i = 0; i < item.transform.childCount; i++) {
						LeanTween.scale(item.transform.GetChild(i).gameObject, Vector3.zero, 0.2f).setDelay(0.5f);
					}
				}
			}
		};
	}
	
	private void TellSisMamaIsKidnapped() {
		CustomLogger.Log("Accessed TellSisMamaIsKidnapped() at frame " + anim.CurrentFrame);
		// Reached from frame 85 of the egg clip. The story bubble is hidden once the kidnap clip
		// ends.
		ShowStoryBubble(0.3f);
		
		storyBubble.transform.FindChild("Story").GetComponent<tk2dSpriteAnimator>().Play("SS2_KidnapStory");
		AudioController.Play("S3_TellStoryToSister", 1.0f, 0.0f, 0.0f);
		
		storyBubble.transform.FindChild("Story").GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			HideStoryBubble(0.5f, false);
		};
	}
	
	// Wakes the Hatching Hen
	private void WakeHatchingHen() {
		tk2dSpriteAnimator hen = null;
		// hen ends up as the last match, or null if none is found.
		foreach (GameObject animation in animations) {
			if (animation.name.Equals("HatchingHen")) {
				hen = animation.GetComponent<tk2dSpriteAnimator>();
			}
		}
		
		// The refusal path runs RequestHatch, then RequestHatchJump, then the hen's refusal clip
		// with events at 29, 76 and 148. After that, the hen's eggs jump and the sister reverses,
		// and control is restored last.
		if (!_agreeToHatch) {
			
			if (colorCode == 2) {
				// Player respond addon - Blue
				player.GetComponent<EggAddOnMovement>().PlayEggAddOnClip("EggAddOnBlue_RequestHatch");
			} else if (colorCode == 3) {
				// Player respond addon - Pink
				player.GetComponent<EggAddOnMovement>().PlayEggAddOnClip("EggAddOnPink_RequestHatch");
			}
			
			AudioController.Play("S3_SisTalkToHatchingHen", 1.0f, 0.0f, 0.0f);
			anim.Play("RequestHatch");
			anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				
				// Addon Jump Clip
				if (colorCode == 2) {
					// Player respond addon - Blue
					player.GetComponent<EggAddOnMovement>().PlayEggAddOnClip("EggAddOnBlue_Jump");
				} else if (colorCode == 3) {
					// Player respond addon - Pink
					player.GetComponent<EggAddOnMovement>().PlayEggAddOnClip("EggAddOnPink_Jump");
				}
				
				anim.Play("RequestHatchJump");
				anim.AnimationCompleted = delegate(tk2dSpriteAnimator e, tk2dSpriteAnimationClip f) {
					if (hen != null) {
						hen.Play(henAnimation);
						hen.AnimationEventTriggered = AnimationDecider;
						
						// Event trigger - frame 29
						tk2dSpriteAnimationFrame frame1_question = hen.CurrentClip.GetFrame(29);
						frame1_question.triggerEvent = true;
						
						// Event trigger - frame 76
						tk2dSpriteAnimationFrame frame2_reqhatch = hen.CurrentClip.GetFrame(76);
						frame2_reqhatch.triggerEvent = true;
						
						// Event trigger - frame 148
						tk2dSpriteAnimationFrame frame3_no = hen.CurrentClip.GetFrame(148);
						frame3_no.triggerEvent = true;
						
						hen.AnimationCompleted = delegate(tk2dSpriteAnimator g, tk2dSpriteAnimationClip h) {
							hen.AnimationCompleted = null;
							// Play hatching hen's eggs jump clip
							hatchingHenEggs.GetComponent<tk2dSpriteAnimator>().Play("S3_HatchingHenEggsJump");
							// Play sister's reverse jump clip
							anim.Play("RequestHatchReverse");
							anim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip d) {
								ReinstateWithCheck();
							};
						};
					}
				};
			};
		} else {
			// On the accept path, the hen and makeup buttons are switched off so neither can be
			// triggered again.
			foreach (HitButton floorButton in firstFloorButtons) {
				if (floorButton.name.Equals("1F_EM1") || floorButton.name.Equals("1F_EM2")) {
					floorButton.SetCondition(false);
				}
			}
			
			player.GetComponent<EggAddOnMovement>().PlayEggAddOnClip("EggAddOnBlack_RequestHatch");
			anim.Play("RequestHatch");
			anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
				player.GetComponent<EggAddOnMovement>().PlayEggAddOnClip("EggAddOnBlack_Jump");
				anim.Play("RequestHatchJump");
				anim.AnimationCompleted = delegate(tk2dSpriteAnimator c, tk2dSpriteAnimationClip blah) {
					if (hen != null) {
						anim.AnimationCompleted = null;
						hen.Play(henAcceptAnimation);
						hen.AnimationEventTriggered = AnimationDecider;
						
						// The frame 55 event sends AnimationDecider into its accept branch partway
						// through this clip.
						tk2dSpriteAnimationFrame changeAnim = hen.CurrentClip.GetFrame(55);
						changeAnim.triggerEvent = true;
						
						// After the accept clip, the player goes back to the normal library, the
						// music is lowered and the cutscene plays. The cutscene calls
						// CutsceneTransition at frame 310 and DeleteThisCutscene when it stops.
						hen.AnimationCompleted = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e) {
							hen.AnimationCompleted = null;
							player.GetComponent<Movement>().SetLibrary(Movement.NORMAL_LIBRARY);
							
							ToneDownBGM();
							AudioController.Play("S3_CreamHatches", 1.0f, 0.0f, 0.0f);
							creamHatchCutscene.play();
							creamHatchCutscene.addTrigger(CutsceneTransition, 310);
							creamHatchCutscene.on_stop_play += DeleteThisCutscene;
						};
					}
				};
			};
		}
	}
	
	private void DeleteThisCutscene(GAFMovieClip _Clip) {
		// Destroys the cutscene object and raises the music lowered before the cutscene played.
		Destroy(_Clip.gameObject);
		ToneUpBGM();
	}
	
	// Hatching Hen gets upside down
	private void HatchingHenUpsideDown(GAFMovieClip _Clip) {
		// Called while the shader is fully dark, so the hen, shell and egg swaps are not seen. The
		// player is also shifted 100 units right.
		foreach (GameObject animation in animations) {
			if (animation.name.Equals("HatchingHen")) {
				animation.GetComponent<tk2dSpriteAnimator>().Play("S3_HatchingHenUpsideDown");
				animation.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
			}
		}
		
		foreach (GameObject changeable in changeList) {
			if (changeable.name.Equals("BrokenEggShells")) {
				changeable.renderer.enabled = true;
			} else if (changeable.name.Equals("HatchingHenEggs")) {
				changeable.SetActive(false);
			}
		}
		
		player.transform.position = new Vector2(player.transform.position.x + 100.0f, 
			player.transform.position.y);
		player.GetComponent<Movement>().StopInPlace();
		brokenEggShells.renderer.enabled = true;
	}
	
	private void PlayFallDown(GAFMovieClip _Clip) {
		// The InactivePlayer object was made visible in CutsceneTransition. Its frame 28 event
		// plays the shock on the player.
		tk2dSpriteAnimator playerSprite = GameObject.FindGameObjectWithTag("InactivePlayer").GetComponent<tk2dSpriteAnimator>();
		playerSprite.Play("FallDown");
		
		// Event trigger - frame 28
		tk2dSpriteAnimationFrame frame1_shock = playerSprite.CurrentClip.GetFrame(28);
		frame1_shock.triggerEvent = true;
		
		playerSprite.AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c) {
			anim.Play("Shock");
			AudioController.Play("E_Shock", 1.0f, 0.0f, 0.0f);
			// When the shock ends, the exit button is enabled, the UI is shown and
			// _reinstateWithHandler is set before control is restored.
			anim.AnimationCompleted = delegate(tk2dSpriteAnimator d, tk2dSpriteAnimationClip e) {
				foreach (HitButton floorButton in firstFloorButtons) {
					if (floorButton.name.Equals("Exit")) {
						floorButton.SetCondition(true);
					}
				}
				UI_Handler.SetVisible(true);
				_reinstateWithHandler = true;
				ReinstateWithCheck();
				FindObjectOfType<LookAtActiveChar>().enabled = true;
			};
		};
	}
	
	private void CutsceneTransition(GAFMovieClip _Clip) {
		// Fades to full dark in 0.3 s, swaps the scene, then fades back in 0.3 s before the fall.
		// The whole transition takes 0.6 s.
		LeanTween.value(shader, ShadeFader, 0.0f, 1.0f, 0.3f).onComplete = delegate() {
			HatchingHenUpsideDown(_Clip);
			GameObject.FindGameObjectWithTag("InactivePlayer").renderer.enabled = true;
			LeanTween.value(shader, ShadeFader, 1.0f, 0.0f, 0.3f).onComplete = delegate() {
				PlayFallDown(_Clip);
			};
		};
	}
	
	void OnDestroy() {
		// Drops the references held in this class and its base when the scene object is destroyed.
		changeList = null; stageData = null; stageMaster = null; UI_Handler = null; settings = null;  
		firstFloorButtons = null; secondFloorButtons = null; thirdFloorButtons = null;
		player = null; storyBubble = null; emoticonBubble = null; shader = null;
		movement = null; blocker = null; anim = null; storyAnimator = null; sprite = null;
		animations = null; chicky = null; cream = null; chickyAnim = null; creamAnim = null;
		creamSub = null; houseCrack = null;
	}
}
