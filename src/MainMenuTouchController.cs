/*
 * Turns touch gestures on the main menu into actions. A tap on one of five chapter objects loads
 * that chapter's scene. A swipe asks the NavigationBridge on the navigation object to slide
 * between the main page and chapter selection, or to page through chapters. Start must run before
 * any swipe, because OnSwipe uses the bridge that Start caches. When a crash record is stored in
 * PlayerPrefs, a tap on an accessible chapter tries to resume the recorded scene; otherwise it
 * loads the chapter's normal first scene.
 */
using System;
using UnityEngine;
using GAF;

public class MainMenuTouchController : MonoBehaviour {
	
	// Added to better way identify chapters
	public GameObject navigation;
	public GameObject chapter1;	
	public GameObject chapter2;
	public GameObject chapter3;
	public GameObject chapter4;
	public GameObject chapter5;
	public GameObject leftArrow;
	public GameObject rightArrow;
	
	private NavigationBridge bridge;
	
	void Start () {
		bridge = navigation.GetComponent<NavigationBridge>();
	}

	void OnTap(TapGesture gesture) {
		if (VerifyTarget(gesture.Selection) == null || VerifyTarget(gesture.StartSelection) == null)
			return;
		
		// Both ends were checked above and StartSelection is used here, so the tap must start and
		// end on a chapter carrying ChapterSelection.
		GameObject target = gesture.StartSelection;
		int sceneNumber = target.GetComponent<ChapterSelection>().GetSceneNumber();
		
		// The tap sound plays even when the chapter is not accessible and nothing loads.
		AudioController.Play("OnTap");
		if (target.GetComponent<ChapterSelection>().IsAccessible()) {
			// Turning the collider off means later taps can no longer select this chapter while
			// its scene loads.
			target.GetComponent<BoxCollider2D>().enabled = false;
			
			if (PlayerPrefs.HasKey(Settings.CRASH_INFO)) {
				LoadLastCrashedScene(sceneNumber);
			} else {
				LoadNormalProcedure(sceneNumber);
			}
			
		}
		
	}
	
	void OnSwipe(SwipeGesture gesture) {
		
		// Swipes are ignored while the camera is still moving between the main page and chapter
		// selection.
		if (LeanTween.isTweening(Camera.main.gameObject))
			return;
		
		// Main page controls
		if (!bridge.IsAtChapterSelection) {
			
			if (bridge.IsAllowedToSwitchViews()) {
				if (gesture.Direction == FingerGestures.SwipeDirection.Down) {
					bridge.ViewChapters();
				}
			}
			
		// Chapter selection controls
		} else {
			
			// Bypass execution to OnMouseUp
			if (gesture.StartSelection == leftArrow || gesture.StartSelection == rightArrow)
				return;
			
			// Bypass execution when starting touch on I button
			if (gesture.StartSelection != null) {
				if (gesture.StartSelection.GetComponent<ShowTooltip>() != null)
					return;
			}
			
			// Bypass execution when starting touch on I button
			if (gesture.Selection != null) {
				if (gesture.Selection.GetComponent<ShowTooltip>() != null)
					return;
			}
			
			
			if (bridge.IsAllowedToSwitchViews()) {
				if (gesture.Direction == FingerGestures.SwipeDirection.Up) {
					bridge.ViewMain();
				}
			}
			
			// A right swipe shows the previous chapter and a left swipe shows the next one. The
			// bridge's paging methods drop the request while a page turn is still running.
			if (bridge.IsAllowedToSelectChapters()) {
				
				if (gesture.Direction == FingerGestures.SwipeDirection.Right) {
					AudioController.Play("OnTap");
					bridge.ViewChapterLeft();
					bridge.RequestCheckSelectionArrowVisibility();
					
				} else if (gesture.Direction == FingerGestures.SwipeDirection.Left) {
					AudioController.Play("OnTap");
					bridge.ViewChapterRight();
					
					bridge.RequestCheckSelectionArrowVisibility();
				}
			}
			
			
		}
		
	}
	
	/// <summary>
	/// Returns target only if it is one of the five chapter fields. Anything else, including a null
	/// target when every field is set, gives null.
	/// </summary>
	private GameObject VerifyTarget(GameObject target) {
		
		if (target == chapter1 || target == chapter2 || target == chapter3 || target == chapter4 || target == chapter5) {
			
			return target;
			
		}
		
		return null;
	}
	
	/// <summary>
	/// The crash record is read and deleted before anything loads, so it affects one tap only.
	/// Chapter 1 resumes only when the record names Scene2 or Scene3, and chapter 6 only for
	/// Scene7. Every other case falls back to LoadNormalProcedure, which adds its own loader.
	/// Example: chapter 1 with the record Scene3 loads Scene3, while with Scene5 it loads
	/// OpeningStory.
	/// </summary>
	private void LoadLastCrashedScene(int selectedChapter) {
		
		LoadScreenInitializer loading = gameObject.AddComponent<LoadScreenInitializer>();
		
		string lastCrashedString = PlayerPrefs.GetString(Settings.CRASH_INFO);
		PlayerPrefs.DeleteKey(Settings.CRASH_INFO);
		PlayerPrefs.Save();
		
		FindObjectOfType<Settings>().SetRatingPrompt(true);
		
		switch (selectedChapter) {

			case 1:
				// Check if last crashed scene is still chapter 1 content
				if (lastCrashedString.Equals("Scene2") || 
					lastCrashedString.Equals("Scene3")) {
					
					loading.LoadLevel(lastCrashedString);
					
				} else {
					LoadNormalProcedure(selectedChapter);
				}
				break;

			case 6:
				// Check if last crashed scene is still chapter 6.1 content
				if (lastCrashedString.Equals("Scene7") ) {
					loading.LoadLevel(lastCrashedString);
				
				} else {
					LoadNormalProcedure(selectedChapter);
				}
				break;
				
			default:
				LoadNormalProcedure(selectedChapter);
				break;
		}
	}
	
	/// <summary>
	/// The scene name is "Scene" plus the number, so chapter 3 loads Scene3; chapter 1 starts with
	/// OpeningStory instead. The crash key is cleared here as well, so no record is left behind
	/// after a normal load.
	/// </summary>
	private void LoadNormalProcedure(int sceneNumber) {
		
		LoadScreenInitializer loading = gameObject.AddComponent<LoadScreenInitializer>();
		
		PlayerPrefs.DeleteKey(Settings.CRASH_INFO);
		PlayerPrefs.Save();
		
		FindObjectOfType<Settings>().SetRatingPrompt(true);
		
		if (sceneNumber == 1) {
			// Play Chapter 1 Story
			loading.LoadLevel("OpeningStory");
			
		} else {
			// Play other chapters
			loading.LoadLevel("Scene" + sceneNumber);
			
		}
		
	}
	
}
