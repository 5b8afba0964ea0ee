using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The 'Interaction' script separated to ease assignment.
/// </summary>
public class InteractionBase : MonoBehaviour {

#region Constants
	protected const float EGG_MOVESPEED = 50f;
	protected const float PUSHEGG_MOVESPEED = 75f;
	protected const float NORMAL_MOVESPEED = 100f;
	
	// Shader type in a string to be used for Resource.Load().
	protected const string SHADER = "GrayShader";
#endregion

#region Objects and Properties
	// External script references. -------------------
	protected StageData stageData;
	protected MasterScript stageMaster;
	protected UIHandler UI_Handler;
	protected Settings settings;
	// End of external script references. ------------

	// Object references. ----------------------------
	protected GameObject player;
	protected GameObject storyBubble;
	protected GameObject emoticonBubble;
	protected GameObject shader;
	// End of object references. ---------------------
	
	// Component references. -------------------------
	protected Movement movement;
	protected InputBlocker blocker;
	
	protected tk2dSpriteAnimator anim;
	protected tk2dSpriteAnimator storyAnimator;
	protected tk2dSprite sprite;
	// End of component refereces. -------------------

	// Scene references. -----------------------------
	protected GameObject chicky;
	protected GameObject cream;
	
	protected tk2dSpriteAnimator chickyAnim;
	protected tk2dSpriteAnimator creamAnim;
	protected tk2dSpriteAnimator creamSub;
	
	protected tk2dSpriteAnimator houseCrack;
	
	protected List<HitButton> firstFloorButtons = new List<HitButton>();
	protected List<HitButton> secondFloorButtons = new List<HitButton>();
	protected List<HitButton> thirdFloorButtons = new List<HitButton>();
	protected List<GameObject> animations = new List<GameObject>();
	// End of scene references. ---------------------
	
	protected bool _queueIsPresent;
	protected GameObject _interactionQueue;

	protected bool _puzzleIsActive;
	
	/// <summary>
	/// Chooses between Reinstate and ReinstateNoHandler in ReinstateWithCheck; true keeps the UI
	/// handler visible afterwards.
	/// </summary>
	protected bool _reinstateWithHandler = true;
#endregion // End of Objects and Properties

	public delegate void OnPuzzleTriggeredEvent(bool puzzleActive);
	public event OnPuzzleTriggeredEvent SendSignalOnPuzzle;

#region Runtime Methods
	void Awake(){
		
		stageData = new StageData();
	//--- Initialize external script references.
		stageMaster = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<MasterScript>();
		UI_Handler = stageMaster.GetComponent<UIHandler>();
		settings = GameObject.FindGameObjectWithTag("Settings").GetComponent<Settings>();
		gameObject.AddComponent<PlaytimeRecorder>();
		if(CharacterSwitcher.Instance != null){
			// Removing before adding keeps the handler from being registered twice if Awake runs
			// again for this object.
			CharacterSwitcher.Instance.OnSwitchPlayer -= OnSwitchPlayer;
			CharacterSwitcher.Instance.OnSwitchPlayer += OnSwitchPlayer;
		}
	//--- Initialize component references (save the references if it belongs to the Cream or Chicky object).

		GameObject[] firsthits = GameObject.FindGameObjectsWithTag("FirstFloorButton");
		GameObject[] secondhits = GameObject.FindGameObjectsWithTag("SecondFloorButton");
		GameObject[] thirdhits = GameObject.FindGameObjectsWithTag("ThirdFloorButton");
		
		foreach (GameObject hit in firsthits) {
			firstFloorButtons.Add(hit.GetComponent<HitButton>());
		}
		
		foreach (GameObject hit in secondhits) {
			secondFloorButtons.Add(hit.GetComponent<HitButton>());
		}
		
		foreach (GameObject hit in thirdhits) {
			thirdFloorButtons.Add(hit.GetComponent<HitButton>());
		}
		
		// All input starts blocked; it is released only through Reinstate, ReinstateNoHandler or
		// RequestReinstate.
		blocker = new InputBlocker();
		
		blocker.BlockAllInput();
		
		player = GameObject.FindGameObjectWithTag("Player");
		// Only logs; a missing player still throws on the GetComponent call that follows.
		if(player == null)
			CustomLogger.Log("Error: No player game object detected!");
		
		anim = player.GetComponent<tk2dSpriteAnimator>();
		sprite = player.GetComponent<tk2dSprite>();
		movement = player.GetComponent<Movement>();
		
		storyBubble = player.transform.FindChild("StoryBubble").gameObject;
		emoticonBubble = player.transform.FindChild("EmoticonBubble").gameObject;
		
		// The active character is found by name, so renaming the Chicky object sends both
		// references down the Cream branch.
		if(player.name.Equals("Chicky")){
			chicky = player;
			chickyAnim = chicky.GetComponent<tk2dSpriteAnimator>();
			
			// The other character is optional; chicky or cream and its animator stay null when no
			// InactivePlayer exists.
			cream = GameObject.FindGameObjectWithTag("InactivePlayer");	
			if(cream != null){
				creamAnim = cream.GetComponent<tk2dSpriteAnimator>();
			}
		}
		else{
			cream = player;
			creamAnim = cream.GetComponent<tk2dSpriteAnimator>();	
			
			chicky = GameObject.FindGameObjectWithTag("InactivePlayer");
			if(chicky != null){
				chickyAnim = chicky.GetComponent<tk2dSpriteAnimator>();
			}
		}
		
		GameObject[] animas = GameObject.FindGameObjectsWithTag("TriggerAnimation");
		foreach (var item in animas) {
			// A TriggerAnimation object with children is only a group: its direct children are
			// collected instead of itself.
			if(item.transform.childCount == 0){
				animations.Add(item);
			}
			else{
				for(int i = 0; i < item.transform.childCount; i++){
					animations.Add(item.transform.GetChild(i).gameObject);
				}
			}
		}
	}
#endregion // End of Runtime Methods
	
#region Public Methods

	/*
	 * 	Void Tap(GameObject)
	 *  This method is usually gathers data from the HitButton class
	 *  and executes the corresponding script.
	 *  by calling the specified method with the GameObject as the argument.
	 */
	public virtual void Tap(GameObject source){
		CustomLogger.Log("Tap() in InteractionBase.cs accessed.");
	}

	/// <summary>
	/// Updates the achievement such as Waiting for Tap and Rabbit Hole Explorer. 
	/// </summary>
	/// <param name="source">Source.</param>
	public virtual void UpdateAchievementCriteria(GameObject source){}

	/*
	 * 	Void UpdateCurrentFloorLevel(int)
	 *  This method is used to update the floor level the player is currently at.
	 *  Additionally, it also does some of its twin methods:
	 *  - Shows all the buttons on the newly set target floor level, and
	 *  - Hides all the previous buttons on the old floor level.
	 */
	public void UpdateCurrentFloorLevel(int newFloor){
		
		// Lazily found again because OnSwitchPlayer or ClearObjectReferences can leave this
		// reference stale or null.
		if(movement == null){
			movement = GameObject.FindGameObjectWithTag("Player").GetComponent<Movement>();
		}
			
		// Floors start at 1; the level is left unchanged on zero or below.
		if(newFloor <= 0){
			CustomLogger.Log("[InteractionBase.cs] Error: Attempting to set 'currentFloorLevel' to 0 or below." +
				 "Previous floor level: " + movement.GetFloorLevel());
			return;
		}

		// Order matters: the old level must be read before SetFloorLevel overwrites it, or the old
		// buttons stay enabled.
		DisableFloorButtonsOnLevel(movement.GetFloorLevel());
		movement.SetFloorLevel(newFloor);
		EnableFloorButtonsOnLevel(newFloor); 
	}

	public void DisableAllFloorButtons(){
		foreach (var button in firstFloorButtons) {
			button.DisableButton();
		}
		
		foreach (var button in secondFloorButtons) {
			button.DisableButton();
		}
		
		foreach (var button in thirdFloorButtons) {
			button.DisableButton();
		}
	}
	
	/// <summary>
	/// Only floors 1 to 3 exist; any other level is ignored silently.
	/// </summary>
	public void EnableFloorButtonsOnLevel(int floorLevel){
		switch(floorLevel){
			case 1:
				foreach(var button in firstFloorButtons){
					button.EnableButton();
				}
				break;
			
			case 2:
				foreach(var button in secondFloorButtons){
					button.EnableButton();
				}
				break;
				
			case 3:
				foreach(var button in thirdFloorButtons){
					button.EnableButton();
				}
				break;
				
			default:
				break;
		}
	}
	
	public void DisableFloorButtonsOnLevel(int floorLevel){
		switch(floorLevel){
			case 1:
				foreach(var button in firstFloorButtons){
					button.DisableButton();
				}
				break;
			
			case 2:
				foreach(var button in secondFloorButtons){
					button.DisableButton();
				}
				break;
				
			case 3:
				foreach(var button in thirdFloorButtons){
					button.DisableButton();
				}
				break;
				
			default:
				break;
		}
	}
	
	public void ShowFloorButtonsOnLevel(int floorLevel){
		switch(floorLevel){
			case 1:
				foreach(var button in firstFloorButtons){
					button.ForceAppear();
				}
				break;
			
			case 2:
				foreach(var button in secondFloorButtons){
					button.ForceAppear();
				}
				break;
				
			case 3:
				foreach(var button in thirdFloorButtons){
					button.ForceAppear();
				}
				break;
				
			default:
				break;
		}
	}
	
	public void HideFloorButtonsOnLevel(int floorLevel){
		switch(floorLevel){
			case 1:
				foreach(var button in firstFloorButtons){
					button.ForceDisappear();
				}
				break;
			
			case 2:
				foreach(var button in secondFloorButtons){
					button.ForceDisappear();
				}
				break;
				
			case 3:
				foreach(var button in thirdFloorButtons){
					button.ForceDisappear();
				}
				break;
				
			default:
				break;
		}
	}
	
	/*
	 * 	Void ShowButton(string, List<HitButton>)
	 *  This method is used to show a button from a particular floor level stack.
	 *  Though it can be used to show any type of button (door, elevator buttons, hit buttons).
	 *  To define which floor level stack, please refer to the StageData.cs documentation.
	 *  
	 *  Each \\Post\\ method that is tagged are tied with \\Pre\\ methods containing the same tag,
	 *  this is used as a rule or a reminder that upon using the \\Post\\ method,
	 *  the corresponding \\Pre\\ method must also be present within the code.
	 */
	protected void ShowButton(string buttonName, List<HitButton> set){
		// Every button with a matching name is affected, not just the first.
		foreach(var button in set){
			if(button.name.Equals(buttonName)){
				button.SetCondition(true);
			}
		}
	}
	
	/*
	 * 	Void HideButton(string, List<HitButton>)
	 *  This method is used to hide a button from a particular floor level stack.
	 *  Though it can be used to hide any type of button (door, elevator buttons, hit buttons).
	 *  To define which floor level stack, please refer to the StageData.cs documentation.
	 *  
	 *  Each \\Pre\\ method that is tagged are tied with \\Post\\ methods containing the same tag,
	 *  this is used as a rule or a reminder that upon using the \\Pre\\ method,
	 *  the corresponding \\Post\\ method must also be present within the code.
	 */
	protected void HideButton(string buttonName, List<HitButton> set){
		foreach(var button in set){
			if(button.name.Equals(buttonName)){
				button.SetCondition(false);
			}
		}
	}
	
	/*
	 * \\Pre\\ Void UpdateSceneButtonsList()
	 *  This method is used to update the button lists.
	 *  "Why do we need to update this? Didn't we already gather data from
	 *  the scene hierarchy in the 'Awake' method of the class?"
	 *  Yeah, we already did, but this is to be used when switching floor levels on a certain scene.
	 *  So, when the floor level has been updated, the Interaction manager should also update the list
	 *  to reflect the latest buttons present in the recently loaded scene.
	 */
	protected void UpdateSceneButtonsList(){
		// Existing entries are dropped first so buttons from an unloaded scene do not remain in
		// the lists.
		firstFloorButtons.Clear();
		secondFloorButtons.Clear();
		thirdFloorButtons.Clear();
		
		GameObject[] firsthits = GameObject.FindGameObjectsWithTag("FirstFloorButton");
		GameObject[] secondhits = GameObject.FindGameObjectsWithTag("SecondFloorButton");
		GameObject[] thirdhits = GameObject.FindGameObjectsWithTag("ThirdFloorButton");

		foreach (GameObject hit in firsthits) {
			firstFloorButtons.Add(hit.GetComponent<HitButton>());
		}
		
		foreach (GameObject hit in secondhits) {
			secondFloorButtons.Add(hit.GetComponent<HitButton>());
		}
		
		foreach (GameObject hit in thirdhits) {
			thirdFloorButtons.Add(hit.GetComponent<HitButton>());
		}
	}
	
	/*
	 * 	Void ToneDownBGM()
	 *  This method is used to reduce the background music volume.
	 */
	protected void ToneDownBGM(){
		settings.ReduceBGMVolume(20f);
	}
	
	/*
	 * 	Void ToneUpBGM()
	 *  This method is used to increase the background music volume.
	 */
	protected void ToneUpBGM(){
		// Asks for max volume times 100, passing a value larger than the max volume.
		settings.IncreaseBGMVolume(settings.GetBGMMaxVolume() * 100f);
	}
	
	/*
	 * 	Void StoryBubblePlay(string, float)
	 *  This method plays the story bubble. Adding initial and an after delay.
	 */
	protected void StoryBubblePlay(string clipName, float initialDelay, float afterDelay){	
		
		// Shows the story bubble.
		ShowStoryBubble(initialDelay);
		
		tk2dSpriteAnimator animator = storyBubble.GetComponentInChildren<tk2dSpriteAnimator>();

		if(animator != null){
			animator.Play(clipName);
			// Assignment replaces any earlier completion handler on this animator, so only the
			// latest clip hides the bubble.
			animator.AnimationCompleted = (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) => {
				HideStoryBubble(afterDelay, true);
			};
		}
	}
	
	/// <summary>
	/// Plays the story bubble. Adding initial and after delay.
	/// Does not touch the background music.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	/// <param name="initialDelay">Initial delay.</param>
	/// <param name="afterDelay">After delay.</param>
	protected void StoryBubblePlayUntouchBGM(string clipName, float initialDelay, float afterDelay){		
		// Shows the story bubble.
		ShowStoryBubbleUntouchBGM(initialDelay);
		
		tk2dSpriteAnimator animator = storyBubble.GetComponentInChildren<tk2dSpriteAnimator>();
		
		if(animator != null){
			animator.Play(clipName);
			animator.AnimationCompleted = (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) => {
				HideStoryBubbleUntouchBGM(afterDelay, true);
			};
		}
	}
	
	protected void ShowStoryBubble(float delay){
		LeanTween.scale(storyBubble, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(delay);
		// Volume is reduced here, then raised again only when HideStoryBubble completes.
		settings.ReduceBGMVolume(50f);
	}
	
	protected void ShowStoryBubbleUntouchBGM(float delay){
		LeanTween.scale(storyBubble, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(delay);
	}
	
	protected void HideStoryBubble(float delay, bool doDelegate){
		// Scales to 0.001 rather than zero, unlike the emoticon bubble which goes to Vector3.zero.
		LeanTween.scale(storyBubble, new Vector3(0.001f, 0.001f, 0.001f), 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(delay).onComplete = ()=>{
			if(doDelegate){
				Reinstate();
			}
			// Runs whether or not doDelegate is set, so the music is always raised back after the
			// bubble hides.
			settings.IncreaseBGMVolume(settings.GetBGMMaxVolume() * 100f);
		};
	}
	
	protected void HideStoryBubbleUntouchBGM(float delay, bool doDelegate){
		LeanTween.scale(storyBubble, new Vector3(0.001f, 0.001f, 0.001f), 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(delay).onComplete = ()=>{
			if(doDelegate){
				Reinstate();
			}
		};
	}
	
	protected void EmoticonBubblePlay(string clipName, float initialDelay, float afterDelay, bool reinstate){
		// Shows the emoticon bubble.
		ShowEmoticonBubble(initialDelay);
		
		tk2dSpriteAnimator animator = emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>();

		if(animator != null){
			animator.Play(clipName);
			animator.AnimationCompleted = (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) => {
				HideEmoticonBubble(afterDelay, reinstate);
			};
		}
	}
	
	protected void ShowEmoticonBubble(float delay){
		LeanTween.scale(emoticonBubble, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(delay);
	}
	
	protected void HideEmoticonBubble(float delay, bool doDelegate){
		LeanTween.scale(emoticonBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(delay).onComplete = ()=>{
			if(doDelegate){
				Reinstate();
			}
		};
	}

	protected void MovePlayerTo(float xPos){
		// Y comes from StageData for this character, scene and floor, so only X is chosen by the
		// caller.
		movement.WalkTo(new Vector3(xPos, stageData.GetYAxisForFloorLevel(player.name, stageMaster.GetCurrentScene(), movement.GetFloorLevel()), 0f));
	}

	protected void MoveCharacterTo(GameObject character, float xPos){
		Movement tempMovementRef = character.GetComponent<Movement>();
		tempMovementRef.WalkTo(new Vector3(xPos, stageData.GetYAxisForFloorLevel(character.name, stageMaster.GetCurrentScene(), tempMovementRef.GetFloorLevel()), 0f));
	}
	
	/*
	 * 	Void ForceShiftCharacterPosition(GameObject, float)
	 * 	This method forces a character to move to the X-axis.
	 * 	Uses the local movement script to confirm the stop of motion.
	 */
	protected void ForceShiftCharacterPosition(GameObject character, float xPos){
		Movement tempMovementRef = character.GetComponent<Movement>();
		// Movement is paused around the teleport so no walk update moves the character during the
		// jump.
		tempMovementRef.SetCanMove(false);
		character.transform.position = new Vector3(xPos, character.transform.position.y, character.transform.position.z);
		tempMovementRef.StopInPlace();
		tempMovementRef.SetCanMove(true);
	}
	
	/*
	 * 	Void ForceShiftCharacterPosition(GameObject, float, float, float)
	 * 	This method forces a character to move to a vector3 position.
	 * 	Uses the local movement script to confirm the stop of motion.
	 */
	protected void ForceShiftCharacterPosition(GameObject character, float xPos, float yPos, float zPos){
		Movement tempMovementRef = character.GetComponent<Movement>();
		tempMovementRef.SetCanMove(false);
		character.transform.position = new Vector3(xPos, yPos, zPos);
		tempMovementRef.StopInPlace();
		tempMovementRef.SetCanMove(true);
	}
	
	/*
	 * 	\BOOL\ Public BothAreTogether(float)
	 * 
	 * 	This method compares Cream and Chicky's current X-axis,
	 * 	and returns true if they, for the lack of better word, are 'near'.
	 * 
	 * 	The float parameter is for fine-tuning the meaning of 'near',
	 * 	imagine this as the radius at which we check their distance to one another.
	 * 
	 * \\ Post: None
	 * \  Pre: n/a
	 */
	protected bool BothAreTogether(float distance){
		// Also retrieves the current player via tag and inactive player via tag.
		GameObject tempCream = GameObject.FindGameObjectWithTag("Player");
		GameObject tempChicky = GameObject.FindGameObjectWithTag("InactivePlayer");
		
		// Compares the two and if they are close, it returns true.
		if(tempCream.transform.position.x > tempChicky.transform.position.x - distance){
			if(tempCream.transform.position.x < tempChicky.transform.position.x + distance){
				return true;
			}
		}
		
		return false;
	}
	
#endregion

#region Delegate Methods
	/*
	 * 	Void OnSwitchPlayer(GameObject)
	 * 	This method is a delegate to the events OnSwitchPlayer in the Character Switcher script.
	 *	The 'newPlayer' parameter is the new function provided by the Character Switcher.
	 */
	private void OnSwitchPlayer(GameObject newPlayer){
		
		// Checks for null if the new player didn't provide.
		if(newPlayer == null){
			// Only logs; a null player throws on the GetComponent calls below.
			CustomLogger.Log("[InteractionBase.cs] Error: No player game object detected!");
		}
		
		// It doesn't actually switch the player to become the new player,
		// it just simple updates the components from the new player provided.
		player = newPlayer;
		
		// Updates the player component references.
		anim = player.GetComponent<tk2dSpriteAnimator>();
		sprite = player.GetComponent<tk2dSprite>();
		movement = player.GetComponent<Movement>();
		
		// Updates story and emoticon bubble references from the updated player.
		storyBubble = player.transform.FindChild("StoryBubble").gameObject;
		emoticonBubble = player.transform.FindChild("EmoticonBubble").gameObject;
		
		if(storyBubble == null || emoticonBubble == null){
			CustomLogger.Log("[InteractionBase.cs] Warning: Active player has a missing Story or Emoticon bubble.");
		}
	}
	
#endregion // End of Delegate Methods

#region Snippet Methods

	/*
	 * 	Void Reinstate()
	 * 	This method is used to reinstate player controls after the puzzle has been solved.
	 *	This snippet is considered a "clean up" method: 
	 * - It removes the block for all the input callbacks to be executed.
	 * - Unhooks any waiting delegates (usually for animation clips) so they wont fire when they normally should.
	 * - Resets floor button condition so to be shown and interactable.
	 * - Reveals the handler UI (if necessary).
	 */
	protected void Reinstate(){
		blocker.Unblock();
		// Clears the player's completion callback so a pending clip handler does not fire after
		// control returns.
		anim.AnimationCompleted = null;
		ShowFloorButtonsOnLevel(movement.GetFloorLevel());
		UI_Handler.SetVisible(true);
	}
	
	/// <summary>
	/// Version of reinstate that keeps the UI Handler hidden.
	/// </summary>
	protected void ReinstateNoHandler(){
		blocker.Unblock();
		anim.AnimationCompleted = null;
		ShowFloorButtonsOnLevel(movement.GetFloorLevel());
		UI_Handler.SetVisible(false);
	}
	
	protected void ReinstateWithCheck(){
		if(_reinstateWithHandler){
			Reinstate();
		}else{
			ReinstateNoHandler();
		}
	}
	
	/// <summary>
	/// Unlike Reinstate, this does not show the floor buttons again.
	/// </summary>
	public void RequestReinstate(bool setUIVisible){
		if(setUIVisible){
			blocker.Unblock();
			anim.AnimationCompleted = null;
			UI_Handler.SetVisible(true);
		}
		else{
			blocker.Unblock();
			anim.AnimationCompleted = null;
			UI_Handler.SetVisible(false);
		}
	}
	
	public void HideHandler(){
		UI_Handler.SetVisible(false);
	}
	
	public void ShowHandler(){
		UI_Handler.SetVisible(true);
	}
	
	/*
	 * 	Void ShadeFader(float)
	 * 	This method is used to fade out the gray shader (also controls the opacity)
	 * 	Values only range from 0 to 1
	 */
	protected void ShadeFader(float value){
		if(shader != null){
			// Alpha is taken as given; callers keep it within 0 to 1.
			shader.GetComponent<tk2dSprite>().color = new Vector4(1f, 1f, 1f, value);
		}
		else{
			return;
		}

		// The collider follows visibility: a fully transparent shader stops catching taps, any
		// other alpha blocks them.
		if(value == 0f){
			if(shader.GetComponent<BoxCollider2D>() != null){
				shader.GetComponent<BoxCollider2D>().enabled = false;
			}
		}
		else{
			if(shader.GetComponent<BoxCollider2D>() != null){
				shader.GetComponent<BoxCollider2D>().enabled = true;
			}
		}
	}
	
	public void LoadLevel(string levelName){

		LoadScreenInitializer loader = settings.gameObject.AddComponent<LoadScreenInitializer>();
		loader.LoadLevel(levelName);
	}

	/// <summary>
	/// Check if two points are near each other within a specified tolerance.
	/// </summary>
	/// <returns><c>true</c> if the points are close to each other; otherwise, <c>false</c>.</returns>
	/// <param name="playerDestination">Player X Vector (X-axis only).</param>
	/// <param name="targetObject"> Target object (the game object or any object in-game).</param>
	protected bool TheseTwoAreNear(float playerDestination, GameObject targetObject, float tolerance){
		if(playerDestination > targetObject.transform.position.x - tolerance){
			if(playerDestination < targetObject.transform.position.x + tolerance){
				return true;
			}
		}
		return false;
	}

#endregion // End of Snippet Methods

#region Public Methods

	public void RequestReinstateWithCheck(){
		ReinstateWithCheck();
	}

	public bool PuzzleIsActive(){
		return _puzzleIsActive;
	}

	protected void BroadcastPuzzleActivation(bool _puzzleIsActive){
		// Throws if no listener has subscribed, because the event is invoked without a null check.
		SendSignalOnPuzzle(_puzzleIsActive);
	}
	
	protected void ActivatePuzzle(){
		_puzzleIsActive = true;
		SendSignalOnPuzzle(_puzzleIsActive);
		// The current track fades out over 1 second before the puzzle track starts.
		AudioController.StopMusic(1f);
		AudioController.PlayMusic("PuzzleAmbience", 1f, 1f);
	}

	protected void DeactivatePuzzle(){
		_puzzleIsActive = false;
		SendSignalOnPuzzle(_puzzleIsActive);
		AudioController.StopMusic(1f);
		AudioController.PlayMusic("SA_Background", 1f, 1f);
	}
	
	protected IEnumerator ClearPuzzleAssets() {
		// Waits one frame so objects released this frame are no longer referenced when assets are
		// unloaded.
		yield return null;
		Resources.UnloadUnusedAssets ();
	}
#endregion // End of Public Methods
	
#region Destruction

	protected void ClearObjectReferences(){
		stageData = null;
		stageMaster = null;
		UI_Handler = null;
		settings = null;
		// After this the button lists are null and the floor button methods throw if called.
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
		chicky =  null;
		cream = null;
		chickyAnim = null;
		creamAnim = null;
		creamSub = null;
		houseCrack = null;
	}

#endregion
}
