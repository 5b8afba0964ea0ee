/*
 * Runs the opening scene. A timed intro pans the camera to the player. After that, each tap blocks
 * all input, may walk the player over, and is queued until walking stops; LateUpdate then
 * dispatches it by object name to a chain of tk2d animator callbacks, most of which end in
 * ReinstateWithCheck. The knock count in _topHayClicked is shared across these chains: it picks
 * the hay animations, decides whether jumping down is allowed, whether the egg cracks on landing
 * and whether ACH_03 is given, and it is copied into a persistent object. Buttons open in order:
 * checking the door enables both ground-hay searches, and searching 2F_EM2 enables Exit.
 */
using UnityEngine;
using System.Collections;

public class Scene1 : InteractionBase {

	#region [Variable Declaration: Scene1 Only]
	//One-Time Unique Objects
	public GameObject eggCrack, topHayChicken;
	/// <summary>
	/// Counts completed hay knocks (0 to 2). It is compared against the chicken index constants
	/// below as plain numbers, so 0 also means "not yet knocked".
	/// </summary>
	public int _topHayClicked;
	/// <summary>
	/// Kept across scene loads through DontDestroyOnLoad; stays null when either lookup in Start
	/// fails, and every write to it is guarded.
	/// </summary>
	private PersistentScript persistent;

	//Scene Instances
	private GameObject[] changeList;

	//Achievement Conditions
	private bool[] hiddenChickens;

	//Other Flags
	private bool _canSkipJumpDown = false;
	/// <summary>
	/// Set when landing with fewer than two knocks. From then on every player action also plays the
	/// matching EggCrack_ clip on eggCrack so the overlay follows the body.
	/// </summary>
	private bool _eggCracked = false;

	/// <summary>
	/// Indexes into hiddenChickens; TOPHAYCHICKEN and BTMHAYCHICKEN also double as knock counts 0
	/// and 1 in the switches.
	/// </summary>
	private const int TOPHAYCHICKEN  = 0;
	private const int BTMHAYCHICKEN  = 1;
	private const int PAILCHICKEN = 2;

	#endregion

	#region [Paradigm Methods]
	//Use this for initialization
	void Start () {
		//Play BGM
		AudioController.PlayMusic("SA_Background");

		//Set Walking Mechanic
		movement.SetMechanic(1);

		//Shader Guide Animation Settings
		_reinstateWithHandler = false;
		foreach(GameObject gp in animations) {
			if(gp.name.Equals("RightGuide") || gp.name.Equals("TapGuide")) {
				// A zero colour has zero alpha, so both guides start invisible and are later faded
				// in by FadeInPlayTargetFadeOut.
				gp.GetComponent<tk2dSprite>().color = Vector4.zero;
			}
		}

		//Get Target Animations
		changeList = GameObject.FindGameObjectsWithTag("ToBeChanged");
		// Without the persistent object only the warning is logged; the hay counts are then not kept.
		GameObject persist = GameObject.FindGameObjectWithTag("Persistent");
		if(persist == null) CustomLogger.Log("Warning: There is no GameObject tagged with 'Persistent'!");
		else { DontDestroyOnLoad(persist); persistent = persist.GetComponent<PersistentScript>(); }
		// If the tagged object was missing, persistent was never assigned, so this second warning
		// is logged as well.
		if(persistent == null) CustomLogger.Log("Warning: PersistentScript.cs is not found!");

		//Setting for Achievements
		hiddenChickens = new bool[3];

		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
		StartCoroutine(Begin());
	}
	#endregion

	#region [Input Methods]
	/// <summary>
	/// Timing: 2 s wait, then a 2 s tween delay and a 3 s move, so JumpUpDown starts about 7 s
	/// after the door sound.
	/// </summary>
	private IEnumerator Begin() {
		//Start Animation
		AudioController.Play("S1_DoorClose",1.0f,0.83f,0);

		yield return new WaitForSeconds (2f);
		// Only x follows the player; y is forced to 0 and the camera keeps its own z.
		LeanTween.move(Camera.main.gameObject,
		               new Vector3(player.transform.position.x,0,Camera.main.transform.position.z),3f)
			.setEase(LeanTweenType.easeInOutQuad).setDelay(2f)
			.onComplete = delegate(){
			anim.Play("JumpUpDown");
			AudioController.Play(movement.walkSFX.name,1f,0.4f,0);

			// Camera tracking and input are only handed over after the jump clip ends. The
			// TapGuide is then used as shader, and it shows from 1 s to 6 s later.
			anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b){
				Camera.main.GetComponent<CameraTracker>().enabled = true;
				blocker.Unblock();

				//Show the guide
				foreach(GameObject gp in animations) {
					if(gp.name.Equals("TapGuide")) {
						shader = gp;
						FadeInPlayTargetFadeOut(1f,3f);
					}
				}
			};
		};
	}

   	public override void Tap(GameObject source) {
		//Cut out further input from player until the character reaches its destination & perform relevant tasks.
		blocker.BlockAllInput();

		//Reset Buttons
		HideFloorButtonsOnLevel(movement.GetFloorLevel());

		// 1F_EM and 2F_EM1 are acted on from where the player stands. Any other source causes a
		// walk, unless TheseTwoAreNear reports it within 10 of the current destination.
		if(!source.name.Equals("1F_EM") &&
		   !source.name.Equals("2F_EM1") &&
		   !TheseTwoAreNear(movement.GetDestination(),source,10)) {
			MovePlayerTo(source.transform.position.x);
		}

		// The action is not run here; LateUpdate runs it once movement reports the player is no
		// longer walking.
		_queueIsPresent = true;
		_interactionQueue = source;
	}
	
	private void LateUpdate() {
		if(_queueIsPresent && !movement.IsWalking()) {
			_queueIsPresent = false;
			ExecuteQueue(_interactionQueue);
		}
	}

	/// <summary>
	/// Dispatches by exact GameObject name; unknown names do nothing, and nothing else in this
	/// method releases the blocker.
	/// </summary>
	private void ExecuteQueue(GameObject source) {
		if(source.name.Equals("1F_DA")) {
			// Jumping down needs at least one knock; with a count of 0 the player is told they
			// cannot.
			if(_topHayClicked == TOPHAYCHICKEN) {
				CannotJumpDown(source);
			}
			else {
				JumpDownToTheFloor(source);
			}
		}
		else if(source.name.Equals("1F_EM")) {
			KnockTheHay(source);
			// Written before the frame-10 event increments the count, so the first knock stores 1
			// and the second stores 2.
			if(persistent != null) {
				persistent.TimesHayKnocked = _topHayClicked + 1;
			}
		}
		else if(source.name.Equals("2F_EM1")) {
			FaceTheChicken(source);
			// Disabled while the hen plays; FaceTheChicken's completion callback sets it back to
			// true.
			source.GetComponent<HitButton>().SetCondition(false);
		}
		else if(source.name.Equals("Exit")) {
			// The changeList object named SHADER becomes shader before LoadLevel runs.
			foreach(GameObject obj in changeList) {
				if(obj.name.Equals(SHADER)) {
					shader = obj;
				}
			}

			LoadLevel("Scene2");
		}
		else if(source.name.Equals("2F_EM2")) {
			SearchTheGroundHay(source);
		}
		else if(source.name.Equals("2F_EM3")) {
			SearchTheGroundHay(source);
			if(persistent != null) {
				persistent.RightHayChecked = true;
			}
		}
		else if(source.name.Equals("2F_EM4")) {
			CheckTheDoor(source);
		}
	}
	#endregion

	#region [Private Methods: Player Action Methods]
	private void JumpDownToTheFloor(GameObject source) {
		//Play Animations
		GameObject hayCover = null;
		foreach(GameObject go in changeList) {
			if(go.name.Equals("HayCover")) {
				hayCover = go;
			}
		}

		// On the clip's event frame, HayCover's z is set to 1, changing its depth; the handler
		// then removes itself.
		anim.Play("JumpDown");
		anim.AnimationEventTriggered = (a,b,c) => {
			hayCover.transform.position = new Vector3(
				hayCover.transform.position.x,
				hayCover.transform.position.y,1f);
			anim.AnimationEventTriggered = null;
		};

		// Drops the player to the y for the next floor level over 0.3 s after a 0.5 s delay, then
		// PlayJumpDownOnFloor continues.
		LeanTween.move(player,
		               new Vector3(player.transform.position.x,
		            stageData.GetYAxisForFloorLevel(player.name,stageMaster.GetCurrentScene(),movement.GetFloorLevel()+1),
		            player.transform.position.z),0.3f)
			.setEase(LeanTweenType.easeInQuad).setDelay(0.5f).setOnComplete(PlayJumpDownOnFloor);
		// The floor level is updated at once, before the tween finishes.
		UpdateCurrentFloorLevel(movement.GetFloorLevel()+1);
	}

	private void CannotJumpDown(GameObject source) {
		StoryBubblePlayUntouchBGM("SS1_EggJumpDown",0.5f,1);

		// The first refusal only sets the flag and leaves the blocker as it is; each later refusal
		// unblocks directly.
		if(_canSkipJumpDown) {
			blocker.Unblock();
		}
		else {
			_canSkipJumpDown = true;
		}
	}

	private void KnockTheHay(GameObject source) {
		sprite.FlipX = true;
		anim.Play("KnockHay");
		// Runs after ShakeHayAndDrop has already incremented the count at frame 10. So the button
		// is disabled at the end of the second knock (count 0→1, then 1→2).
		anim.AnimationCompleted = (a,b) => {
			if(_topHayClicked == 2) {
				source.GetComponent<HitButton>().DisableButton();
			}

			anim.AnimationCompleted = null;
		};
		AudioController.Play("S1_KnockHay",1,0.2f,0);
		
		// Frame 10 of the current clip is marked as an event frame so ShakeHayAndDrop fires
		// mid-swing.
		tk2dSpriteAnimationFrame frame =anim.CurrentClip.GetFrame(10);
		frame.triggerEvent = true;
		anim.AnimationEventTriggered = ShakeHayAndDrop;
	}

	//Action 3: Face the Chicken
	private void FaceTheChicken(GameObject source) {
		// The event frame of the hen's awake clip calls ReinstateWithCheck; the completion
		// callback re-enables 2F_EM1 after the clip ends.
		foreach(GameObject gp in animations) {
			if(gp.name.Equals("HatchingHen")) {
				tk2dSpriteAnimator target = gp.GetComponent<tk2dSpriteAnimator>();

				target.Play("S1_HatchingHenAwake");
				AudioController.Play("S1_HatchingHenAwake",1,0,0);
				target.AnimationEventTriggered = (a,b,c) => {
					ReinstateWithCheck();
					target.AnimationEventTriggered = null;
				};

				target.AnimationCompleted = (a,b) => {
					foreach(HitButton all in secondFloorButtons) {
						if(all.gameObject.name.Equals("2F_EM1"))
							all.SetCondition(true);
					}
					
					target.AnimationCompleted = null;
				};
			}
		}
	}

	//Action 4: Search the Hay on the Ground
	private void SearchTheGroundHay(GameObject source) {
		// Four chained steps: Check, then SearchHay with the hay pile clip, then CheckReverse,
		// then ReinstateWithCheck. Each step is started from the previous one's completion
		// callback.
		anim.Play("Check");
		if(_eggCracked) {
			eggCrack.GetComponent<tk2dSpriteAnimator>().Play("EggCrack_Check");
		}

		anim.AnimationEventTriggered = (a,b,c) => {
			AudioController.Play(movement.walkSFX.name,1,0,0);
		};
		anim.AnimationCompleted = (a,b) => {
			// The searched button is disabled, so each ground hay can be searched only once.
			source.GetComponent<HitButton>().DisableButton();

			anim.Play("SearchHay");
			if(_eggCracked) {
				eggCrack.GetComponent<tk2dSpriteAnimator>().Play("EggCrack_SearchHay");
			}

			anim.AnimationEventTriggered = (i,j,c) => {
				AudioController.Play("S1_EggLandOnHay",1,0,0);
			};

			if(source.name.Equals("2F_EM2")) {
				SearchHay("GroundHay1");
			}
			else {
				SearchHay("GroundHay2");
			}

			anim.AnimationCompleted = (p,r) => {
				anim.Play("CheckReverse");
				if(_eggCracked) {
					eggCrack.GetComponent<tk2dSpriteAnimator>().Play("EggCrack_CheckReverse");
				}

				anim.AnimationEventTriggered = (e,f,c) => {
					AudioController.Play(movement.walkSFX.name,1,0,0);
				};
				anim.AnimationCompleted = (g,h) => {
					// Only searching 2F_EM2 unlocks Exit; 2F_EM3 instead sets RightHayChecked in
					// ExecuteQueue.
					if(source.name.Equals("2F_EM2")) {
						foreach(HitButton all in secondFloorButtons) {
							if(all.name.Equals("Exit")){
							   	all.SetCondition(true);
								break;
							}
						}
					}

					ReinstateWithCheck();
					anim.AnimationEventTriggered = null;
				};
			};
		};
	}

	//Action 5: Check the Door
	private void CheckTheDoor(GameObject source) {
		anim.Play("Check");
		if(_eggCracked) {
			eggCrack.GetComponent<tk2dSpriteAnimator>().Play("EggCrack_Check");
		}

		anim.AnimationEventTriggered = (a,b,c) => {
			AudioController.Play(movement.walkSFX.name,1,0,0);
		};
		// If the bubble has no child animator, the chain stops after the bubble and door sound,
		// and neither ground-hay button is enabled here.
		anim.AnimationCompleted = (a,b) => {
			ShowStoryBubbleUntouchBGM(0.2f);
			AudioController.Play("S1_DoorLocked",1,0.3f,0);
			tk2dSpriteAnimator storyAnim = storyBubble.GetComponentInChildren<tk2dSpriteAnimator>();
			if(storyAnim != null) {
				storyAnim.Play("SS1_DoorLock");
				storyAnim.AnimationCompleted = (j,p) => {
					LeanTween.scale(storyBubble,Vector3.zero,0.2f)
						.setEase(LeanTweenType.easeInQuad).setDelay(0.5f)
						.onComplete = delegate() {
							anim.Play("CheckReverse");
							if(_eggCracked) {
								eggCrack.GetComponent<tk2dSpriteAnimator>().Play("EggCrack_CheckReverse");
							}
							anim.AnimationEventTriggered = (e,g,c) => {
								AudioController.Play(movement.walkSFX.name,1,0,0);
							};
							anim.AnimationCompleted = (h,i) => {
								ReinstateWithCheck();
								anim.AnimationEventTriggered = null;
							};
							// Both ground-hay buttons are enabled as the bubble closes, while
							// CheckReverse is still playing.
							foreach(HitButton all in secondFloorButtons) {
								if(all.gameObject.name.Equals("2F_EM2") ||
								   all.gameObject.name.Equals("2F_EM3")) {
									all.SetCondition(true);
								}
							}
						};
				};
			}
			anim.AnimationEventTriggered = null;
		};
	}
	#endregion
	
	#region [Private Methods: Sequential Commands]
	private void PlayJumpDownOnFloor() {
		anim.Play("JumpDownOnFloor");
		AudioController.Play("S1_EggLandOnHay",1,0,0);
		// The egg cracks unless both hay layers were knocked down (count 2). On cracking, the
		// overlay is shown, the egg library is switched to code 0 and movement uses the cracked
		// library.
		anim.AnimationEventTriggered = (a,b,c) => {
			if(_topHayClicked != 2) {
				eggCrack.renderer.enabled = true;
				player.GetComponent<EggAddOnMovement>().SetEggLibraryByCode(0);
				movement.SetLibrary(Movement.EGGCRACKED_LIBRARY);
				_eggCracked = true;
				AudioController.Play("S1_EggCracked",1,0,0);
			}

			anim.AnimationEventTriggered = null;
		};
		// The story bubble plays, then shrinks over 0.2 s after 0.5 s. After that, input is
		// reinstated, the RightGuide is shown and the BGM is toned up.
		anim.AnimationCompleted = (a,b) => {
			ShowStoryBubble(0.3f);
			storyBubble.transform.FindChild("Story").GetComponent<tk2dSpriteAnimator>().Play("SS1_FarmerTookMama");
			AudioController.Play("S1C_FarmerTookMama",1,0.6f,0);

			storyBubble.transform.FindChild("Story")
				.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = (c,d) => {
				LeanTween.scale(storyBubble,Vector3.zero,0.2f)
					.setEase(LeanTweenType.easeInQuad).setDelay(0.5f)
						.onComplete = delegate() {
							ReinstateWithCheck();
						
							//Input a guide animation here
							foreach(GameObject gp in animations) {
								if(gp.name.Equals("RightGuide")) {
									shader = gp;
									FadeInPlayTargetFadeOut(1f,3f);
								}
							}

							ToneUpBGM();
					};
			};
			anim.AnimationCompleted = null;
		};

		//TopHayDrop based on _topHayclicked
		if(_topHayClicked == 1) {
			// The dropped hay pile clip matches the knock count, 1 or 2; the completion handler
			// left from ShakeHayAndDrop is cleared.
			foreach(GameObject gp in animations) {
				if(gp.name.Equals("TopHayDrop")) {
					gp.GetComponent<tk2dSpriteAnimator>().Play("S1_BottomHay1");
					gp.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
				}
			}
		}
		else if(_topHayClicked == 2) {
			foreach(GameObject gp in animations) {
				if(gp.name.Equals("TopHayDrop")) {
					gp.GetComponent<tk2dSpriteAnimator>().Play("S1_BottomHay2");
					gp.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
				}
			}

			// Landing after two knocks gives ACH_03.
			settings.RewardAchievement("ACH_03");
		}
	}

	//Action 1-3: Jump Down the Hen House
	private void ShakeHayAndDrop(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo) {
		// The count before the increment picks the clips. With 0, the top hay shakes and drops.
		// With 1, it shakes, shows a chicken and then enables its BoxCollider2D. With 2 or more,
		// only MiddleHay plays.
		foreach(GameObject item in animations) {
			if(item.name.Equals("MiddleHay")) {
				item.GetComponent<tk2dSpriteAnimator>().Play("S1_MiddleHay");
			}
			else if(item.name.Equals("TopHay")) {
				switch(_topHayClicked) {
				case TOPHAYCHICKEN:
					item.GetComponent<tk2dSpriteAnimator>().Play("S1_TopHayShake1");
					break;
					
				case BTMHAYCHICKEN:
					tk2dSpriteAnimator itemAnim = item.GetComponent<tk2dSpriteAnimator>();
					itemAnim.Play("S1_TopHayShake2");
					
					itemAnim.AnimationCompleted = (a,b) => {
						itemAnim.Play("S1_TopHayChicken");
						itemAnim.AnimationEventTriggered = (d,e,c) => {
							itemAnim.AnimationEventTriggered = null;
							AudioController.Play("S1_ChickenOnTopHay",1,0,0);
						};

						itemAnim.AnimationCompleted = (g,h) => {
							itemAnim.AnimationCompleted = null;
							itemAnim.GetComponent<BoxCollider2D>().enabled = true;
						};
					};
					
					break;
				}
			}
			else if(item.name.Equals("TopHayDrop")) {
				switch(_topHayClicked) {
				case TOPHAYCHICKEN:
					item.GetComponent<tk2dSpriteAnimator>().Play("S1_TopHayDrop1");
					item.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = (a,b) => {
						item.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
						ReinstateWithCheck();
					};
					break;
					
				case BTMHAYCHICKEN:
					item.GetComponent<tk2dSpriteAnimator>().Play("S1_TopHayDrop2");
					item.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = (a,b) => {
						item.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
						ReinstateWithCheck();
					};
					break;
				}
			}
		}

		// Incremented once per knock event, after all animations were chosen from the old value.
		_topHayClicked++;
	}
	/// <summary>
	/// Plays S1_HayPile on every animation object whose name matches.
	/// </summary>
	private void SearchHay(string objectName) {
		foreach(GameObject gp in animations) {
			if(gp.name == objectName) {
				gp.GetComponent<tk2dSpriteAnimator>().Play("S1_HayPile");
			}
		}
	}
	#endregion

	#region [Public Methods: Achievement Method]
	/// <summary>
	/// Marks the hidden chicken found for TopHay, BottomHay or Pail; other names change nothing,
	/// and duplicates just set the same flag again.
	/// </summary>
	public override void UpdateAchievementCriteria(GameObject source) {
		if(source.name.Equals("TopHay")) {
			hiddenChickens[TOPHAYCHICKEN] = true;
		}
		else if(source.name.Equals("BottomHay")) {
			hiddenChickens[BTMHAYCHICKEN] = true;
		}
		else if(source.name.Equals("Pail")) {
			hiddenChickens[PAILCHICKEN] = true;
		}

		// All three flags must be true. Once they are, every later call also calls
		// RewardAchievement again.
		bool completed = true;
		for(int i = 0; i < hiddenChickens.Length; i++) {
			if(!hiddenChickens[i]) {
				completed = false;
			}
		}

		if(completed) {
			settings.RewardAchievement("ACH_02");
		}
	}
	#endregion

	#region [Private Methods: Guide]
	/// <summary>
	/// Both tweens are timed from this call. With (1, 3), shader fades in from 1 s to 1.5 s and
	/// fades out from 3 s to 6 s, then is deactivated.
	/// </summary>
	private void FadeInPlayTargetFadeOut(float appearDelay,float disappearDelay) {
		LeanTween.value(shader,ShadeFader,0,1,0.5f).setDelay(appearDelay);
		shader.GetComponent<tk2dSpriteAnimator>().Play();

		LeanTween.value(shader,ShadeFader,1,0,3f).setDelay(disappearDelay)
			.onComplete = delegate(){
				shader.SetActive(false);
			};
	}
	#endregion

	/// <summary>
	/// Clears this scene's references when the object is destroyed.
	/// </summary>
	void OnDestroy() {
		eggCrack = null;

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
