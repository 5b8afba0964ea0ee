/*
 * Drives the menu's two views and its overlays. The camera slides vertically between the main page
 * at y 150 and chapter selection at y 2000. Chapter pages under chapterParent slide horizontally
 * by 1000 units per chapter, and the credits and achievement panels move in over a fading shade.
 * Execute is the entry point for button objects: it blocks input first, and each branch releases
 * it either at once or in the onComplete of a tween. _current tracks the visible chapter and
 * decides which arrow is hidden and which chapter's achievement icons pop in or out. Start builds
 * the shared Settings object and its managers when none is tagged in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigationBridge : MonoBehaviour {
	
	/// <summary>
	/// Upper bound for _current and for ViewChapter. The five c*_ach arrays and the cases in
	/// DisplayChapterAchievement must match this count.
	/// </summary>
	private const int TOTAL_CHAPTERS = 5;
	
	public GameObject start;
	public GameObject startAlt;
	public GameObject credits;
	public GameObject more;
	public GameObject chapterLeft;
	public GameObject chapterRight;
	public GameObject back;
	public GameObject achievement;
	public GameObject gameCenterButton;
	public GameObject googlePlayButton;
	
	public GameObject chapterParent;
	public Transform chapterAchievement1;
	public Transform chapterAchievement2;
	public Transform chapterAchievement3;
	public Transform chapterAchievement4;
	public Transform chapterAchievement5;
	
	/// <summary>
	/// Achievement icons for each chapter, filled in Start from the children of chapterAchievement1
	/// to 5, in child order.
	/// </summary>
	private GameObject[] c1_ach;
	private GameObject[] c2_ach;
	private GameObject[] c3_ach;
	private GameObject[] c4_ach;
	private GameObject[] c5_ach;
	private GameObject[] _inTween;
	private int _achToShow;
	private int _achToHide;
	
	public GameObject creditsParent;
	public GameObject creditsCloseButton;
	
	public GameObject achievementParent;
	public GameObject achievementCloseButton;
	
	public GameObject _music;
	public GameObject _sfx;
	
	public GameObject secondaryCam;
	
	private LTDescr currTweenArrow;
	
	public delegate void OnViewNextChapterEvent(GameObject arrowSource);
	public static event OnViewNextChapterEvent OnViewNextChapter;
	
	/// <summary>
	/// Visible chapter, counted from 1. ViewChapterLeft and ViewChapterRight move it by one within
	/// 1 to TOTAL_CHAPTERS, and ViewChapter adds to it.
	/// </summary>
	private int _current = 1;
	/// <summary>
	/// Seconds for the camera slide; the other values below are the page-turn time, the panel slide
	/// time for both panels, and the shade's alpha while a panel is open.
	/// </summary>
	private float _mainToChapter = 1f;
	private float _toNextChapter = 0.35f;
	private float _creditsToAppear = 0.5f;
	private float _finalAlpha = 0.7f;
	
	/// <summary>
	/// Read by MainMenuTouchController through IsAllowedToSelectChapters and
	/// IsAllowedToSwitchViews. Opening credits clears only the view flag, while opening
	/// achievements clears both.
	/// </summary>
	private bool _canScrollThroughChapters = true;
	private bool _canToggleView = true;
	public GameObject shader;
	
	private Settings settings;
	
	private InputBlocker blocker;
	
	private bool _isAtChapterSelection = false;
	
	// Use this for initialization
	void Start () {
		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
		// The shade fades from opaque to clear over one second. Only after the fade completes is
		// its collider turned off and the rating fetched.
		LeanTween.value(shader, ShadeFader, 1, 0, 1).onComplete = () => {
			ShaderCollider(false);
			FindObjectOfType<RateScript>().FetchRating();
		};
		
		blocker = new InputBlocker();
		
		// A Settings object already tagged in the scene is reused. Otherwise one is created with
		// its audio settings applied and its four manager components added.
		GameObject settingsObject = GameObject.FindGameObjectWithTag("Settings");
		
		if (settingsObject == null) {
			// Create needed objects
			settingsObject = new GameObject("Settings");
			settings = settingsObject.AddComponent<Settings>();
			settingsObject.tag = "Settings";
			settings.UpdateAudioSettings();
			
			settingsObject.AddComponent<AchievementManager>().Init();
			settingsObject.AddComponent<AchievementSystem>();
			settingsObject.AddComponent<GooglePlayServicesManager>();
			settingsObject.AddComponent<GameCenterManager>();
			
		} else {
			// Retrieve Settings object
			settings = settingsObject.GetComponent<Settings>();
		}
		
		// Initialize BGM/SFX
		if (settings.GetBGMToggle()) {
			_music.GetComponent<tk2dSprite>().SetSprite("BgmBtn_On");
		} else {
			_music.GetComponent<tk2dSprite>().SetSprite("BgmBtn_Off");
		}
		
		if (settings.GetSFXToggle()) {
			_sfx.GetComponent<tk2dSprite>().SetSprite("SndBtn_On");
		} else {
			_sfx.GetComponent<tk2dSprite>().SetSprite("SndBtn_Off");
		}
		
		// Initialize chapter achievement system
		c1_ach = new GameObject[chapterAchievement1.childCount];
		c2_ach = new GameObject[chapterAchievement2.childCount];
		c3_ach = new GameObject[chapterAchievement3.childCount];
		c4_ach = new GameObject[chapterAchievement4.childCount];
		c5_ach = new GameObject[chapterAchievement5.childCount];
		
		for (int x = 0; x < chapterAchievement1.childCount; x++) {
			c1_ach[x] = chapterAchievement1.GetChild(x).gameObject;
		}
		
		for (int x = 0; x < chapterAchievement2.childCount; x++) {
			c2_ach[x] = chapterAchievement2.GetChild(x).gameObject;
		}
		
		for (int x = 0; x < chapterAchievement3.childCount; x++) {
			c3_ach[x] = chapterAchievement3.GetChild(x).gameObject;
		}
		
		for (int x = 0; x < chapterAchievement4.childCount; x++) {
			c4_ach[x] = chapterAchievement4.GetChild(x).gameObject;
		}
		
		for (int x = 0; x < chapterAchievement5.childCount; x++) {
			c5_ach[x] = chapterAchievement5.GetChild(x).gameObject;
		}
		
		// With _current still at 1, this hides the left arrow after 0.2 s.
		CheckLeftRightVisibility();
		
		// Back from a stage, the menu opens at the chapter just played.
		ChapterTransitionAtMenu transition = FindObjectOfType<ChapterTransitionAtMenu>();
		if (transition != null) {
			transition.PanToChapterSelection();
		}
	}
	
	public void Execute(GameObject source) {
		blocker.BlockAllInput();
		AudioController.Play("OnTap");
		
		if (source == start || source == startAlt) {
			ViewChapters();
		
		} else if (source == back) {
			ViewMain();
		
		} else if (source == credits) {
			ShaderCollider(true);
			// Opening fades the shade to _finalAlpha over 0.5 s and turns its collider on while it
			// is visible; closing reverses both.
			LeanTween.value(shader, ShadeFader, 0, _finalAlpha, 0.5f);
			LeanTween.moveY(creditsParent, 150, _creditsToAppear)
					.setEase(LeanTweenType.easeOutQuart)
					.onComplete = UnblockInput;
			_canToggleView = false;
		
		} else if (source == creditsCloseButton) {
			ShaderCollider(false);
			LeanTween.value(shader, ShadeFader, _finalAlpha, 0, 0.5f);
			LeanTween.moveY(creditsParent, -650, _creditsToAppear)
					.setEase(LeanTweenType.easeOutQuad)
					.onComplete = UnblockInput;
			
			_canToggleView = true;
		
		} else if (source == achievement) {
			ShaderCollider(true);
			LeanTween.value(shader, ShadeFader, 0, _finalAlpha, 0.5f);
			// The achievement panel moves to the camera's current y. Closing sends it to the
			// credits panel's y, so where it rests when hidden depends on creditsParent.
			LeanTween.moveY(achievementParent, Camera.main.transform.position.y, _creditsToAppear)
					.setEase(LeanTweenType.easeOutQuart)
					.onComplete = UnblockInput;
			_canToggleView = false;
			_canScrollThroughChapters = false;
			
		} else if (source == achievementCloseButton) {
			ShaderCollider(false);
			LeanTween.value(shader, ShadeFader, _finalAlpha, 0, 0.5f);
			LeanTween.moveY(achievementParent, creditsParent.transform.position.y, _creditsToAppear)
					.setEase(LeanTweenType.easeInQuad)
					.onComplete = UnblockInput;
			_canToggleView = true;
			_canScrollThroughChapters = true;
			
		} else if (source == gameCenterButton) {
			GameCenterManager gc = settings.GetComponent<GameCenterManager>();
			
			// When not signed in, authentication starts and the achievements UI is requested 0.2 s
			// later, whether or not sign-in has finished.
			if (gc.IsLoggedIn()) {
				Social.ShowAchievementsUI();
			} else {
				gc.AuthUser();
				LeanTween.delayedCall(0.2f, () => {
					Social.ShowAchievementsUI();
				});
			}
			blocker.Unblock();
		
		}  else if (source == googlePlayButton) {
			GooglePlayServicesManager gp = settings.GetComponent<GooglePlayServicesManager>();
			// On Google Play, a user who is not signed in only gets the sign-in; the achievements
			// UI is not shown.
			if (gp.IsLoggedIn()) {
				GooglePlayManager.instance.ShowAchievementsUI();
			} else {
				gp.AuthUser();
			}
			blocker.Unblock();
		}
			
		
		else if (source == chapterLeft) {
			ViewChapterLeft();
			
		} else if (source == chapterRight) {
			ViewChapterRight();
			
		} else if (source == _music) {
			// The stored setting is flipped first, and the button sprite is then chosen from the
			// new value.
			settings.SetBGMToggle();
			if (settings.GetBGMToggle()) {
				source.GetComponent<tk2dSprite>().SetSprite("BgmBtn_On");
			} else {
				source.GetComponent<tk2dSprite>().SetSprite("BgmBtn_Off");
			}
			blocker.Unblock();
			
		} else if (source == _sfx) {
			settings.SetSFXToggle();
			if (settings.GetSFXToggle()) {
				source.GetComponent<tk2dSprite>().SetSprite("SndBtn_On");
			} else {
				source.GetComponent<tk2dSprite>().SetSprite("SndBtn_Off");
			}
			blocker.Unblock();
			
		} else {
			// An unknown source is logged and input is released, so the menu does not stay
			// blocked.
			CustomLogger.Log("[NavigationBridge.cs] Error: Execute(source) failed to identify 'source'.");
			blocker.Unblock();
		}
		
		
	}
	
	/// <summary>
	/// An arrow counts as hidden when its x scale is 0. Hiding happens after 0.2 s; showing starts
	/// after 0.1 s and takes 0.1 s. Example: going from chapter 4 to 5 restores the left arrow if
	/// it was hidden and hides the right arrow 0.2 s later.
	/// </summary>
	private void CheckLeftRightVisibility() {
		if (_current == 1) {
			LeanTween.delayedCall(0.2f, () => {
				HideChapterArrow(chapterLeft);
			});
			
		} else if (_current == TOTAL_CHAPTERS) {
			// Check first if left is still inactive
			if (chapterLeft.transform.localScale.x == 0) {
				LeanTween.scale(chapterLeft, Vector2.one, 0.1f).setDelay(0.1f);
				chapterLeft.GetComponent<BoxCollider2D>().enabled = true;
			}
			
			LeanTween.delayedCall(0.2f, () => {
				HideChapterArrow(chapterRight);
			});
		} else {
			
			// Check if left arrow is inactive but should be active
			if (chapterLeft.transform.localScale.x == 0) {
				LeanTween.scale(chapterLeft, Vector2.one, 0.1f).setDelay(0.1f);
				chapterLeft.GetComponent<BoxCollider2D>().enabled = true;
			}
			// Check if right arrow is inactive but should be active
			if (chapterRight.transform.localScale.x == 0) {
				LeanTween.scale(chapterRight, Vector2.one, 0.1f).setDelay(0.1f);
				chapterRight.GetComponent<BoxCollider2D>().enabled = true;
			}
		}
		
	}
	
	/// <summary>
	/// Running tweens on the arrow are cancelled first, so a pending show cannot grow it back after
	/// the hide. The collider turns off at once.
	/// </summary>
	private void HideChapterArrow(GameObject target) {
		if (LeanTween.isTweening(target))
			LeanTween.cancel(target);
		
		LeanTween.scale(target, Vector2.zero, 0.1f);
		target.GetComponent<BoxCollider2D>().enabled = false;
	}
	
	public void ViewMain() {
		LeanTween.moveY(Camera.main.gameObject, 150, _mainToChapter)
				.setEase(LeanTweenType.easeInOutQuad)
				.onComplete = UnblockInput;
		AudioController.Play("MenuSlide");
		_isAtChapterSelection = false;
	}
	
	public void ViewChapters() {
		ViewChapters(true);
	}
	
	/// <summary>
	/// Without a transition, the camera jumps to chapter selection in 0.01 s with no slide sound,
	/// and input is still released on completion.
	/// </summary>
	public void ViewChapters(bool viewTransition) {
		if (viewTransition) {
			LeanTween.moveY(Camera.main.gameObject, 2000, _mainToChapter)
					.setEase(LeanTweenType.easeInOutQuad)
					.onComplete = UnblockInput;
			AudioController.Play("MenuSlide");
		} else {
			LeanTween.moveY(Camera.main.gameObject, 2000, 0.01f)
					.setEase(LeanTweenType.easeInOutQuad)
					.onComplete = UnblockInput;
		}
		_isAtChapterSelection = true;
	}
	
	public void ViewChapterLeft() {
		// A page turn while one is running is dropped, keeping _current matched to the 1000-unit
		// offset of chapterParent; the running turn releases the input when it ends.
		if (LeanTween.isTweening(chapterParent))
			return;
		
		if (_current > 1) {
			// Pages move right by 1000 to show the previous chapter. Example: from chapter 3, x
			// rises by 1000, _current becomes 2, chapter 2's icons appear and chapter 3's
			// disappear. At chapter 1 nothing moves and input is simply released.
			LeanTween.moveX(chapterParent, chapterParent.transform.position.x + 1000, _toNextChapter)
					.setEase(LeanTweenType.easeInOutQuad)
					.onComplete = UnblockInput;
			_current--;
			
			DisplayChapterAchievement(_current, _current+1);
		} else {
			UnblockInput();
		}
	}
	
	public void ViewChapterRight() {
		if (LeanTween.isTweening(chapterParent))
			return;
		
		if (_current < TOTAL_CHAPTERS) {
			LeanTween.moveX(chapterParent, chapterParent.transform.position.x - 1000, _toNextChapter)
					.setEase(LeanTweenType.easeInOutQuad)
					.onComplete = UnblockInput;
			_current++;
			
			DisplayChapterAchievement(_current, _current-1);
		} else {
			UnblockInput();
		}
	}
	
	/// <summary>
	/// Jumps straight to a chapter without animation; a chapter above 5 leaves position and
	/// _current unchanged. Example: chapter 3 shifts x by -2000 and adds 2 to _current.
	/// </summary>
	public void ViewChapter(int chapter) {
		
		if (chapter <= TOTAL_CHAPTERS) {
			float x_shift = (chapter - 1) * 1000;
			chapterParent.transform.position = new Vector3(chapterParent.transform.position.x - x_shift, chapterParent.transform.position.y, chapterParent.transform.position.z);
			
			// This adds chapter - 1 to whatever _current already holds, so it matches the new
			// position only when called while _current is 1.
			for (int x = 1; x < chapter; x++) {
				_current++;
			}
		}
	}
	
	private void UnblockInput() {
		blocker.Unblock();
	}
	
	/// <summary>
	/// Does nothing once shader is null or destroyed, because Unity's null comparison reports
	/// destroyed objects as null.
	/// </summary>
	private void ShadeFader(float value) {
		if (shader != null)
			shader.GetComponent<tk2dSprite>().color = new Vector4(1, 1, 1, value);
	}
	
	private void ShaderCollider(bool flag) {
		shader.GetComponent<BoxCollider2D>().enabled = flag;
	}
	
	/// Use this when checking whether the app is currently
	/// viewing the chapter selection screen or the main menu.
	/// HINT: Use this instead of _current
	public bool IsAtChapterSelection {
		get {
			return _isAtChapterSelection;
		}
		set {
			_isAtChapterSelection = value;
		}
	}
	
	public bool IsAllowedToSwitchViews() {
		return _canToggleView;
	}
	
	public bool IsAllowedToSelectChapters() {
		return _canScrollThroughChapters;
	}
	
	public void RequestCheckSelectionArrowVisibility() {
		CheckLeftRightVisibility();
	}
	
	public void RequestUnblock() {
		blocker.Unblock();
	}
	
	/// <summary>
	/// Builds a random permutation of 0 to Length - 1 by drawing indices without replacement from a
	/// pool. For example, length 3 might give 2, 0, 1. An empty array gives an empty list.
	/// </summary>
	private List<int> GetRandomSequence(GameObject[] array) {
		int LENGTH = array.Length;
		List<int> pool = new List<int>();
		List<int> sequence = new List<int>();
		
		for (int i = 0; i < LENGTH; i++) {
			pool.Add(i);
		}
		
		for (int i = 0; i < LENGTH; i++) {
			int rand = pool[Random.Range(0, pool.Count)];
			sequence.Add(rand);
			pool.Remove(rand);
		}
		
		return sequence;
	}
	
	/// <summary>
	/// Chapter numbers outside 1 to 5 match no case, so passing 0 as previousChapter hides nothing.
	/// </summary>
	private void DisplayChapterAchievement(int chapter, int previousChapter) {
		switch (chapter) {
		case 1:
			RollRandomAppearance(c1_ach);
			break;
		case 2:
			RollRandomAppearance(c2_ach);
			break;
		case 3:
			RollRandomAppearance(c3_ach);
			break;
		case 4:
			RollRandomAppearance(c4_ach);
			break;
		case 5:
			RollRandomAppearance(c5_ach);
			break;
		default:break;
		}
		
		switch (previousChapter) {
		case 1:
			RollRandomDisappearance(c1_ach);
			break;
		case 2:
			RollRandomDisappearance(c2_ach);
			break;
		case 3:
			RollRandomDisappearance(c3_ach);
			break;
		case 4:
			RollRandomDisappearance(c4_ach);
			break;
		case 5:
			RollRandomDisappearance(c5_ach);
			break;
		default:break;
		}
		
		
	}
	
	public void RequestDisplayChapterAchievement() {
		// Chapter 1's icons are hidden, unless chapter 1 is the one shown.
		DisplayChapterAchievement(_current, _current == 1 ? 0 : 1);
	}
	
	/// <summary>
	/// Icons pop in one at a time in random order, and the i-th in the sequence starts after 1 +
	/// 0.15·i s; for example, the third starts after 1.3 s. Each collider is turned on only when
	/// its icon reaches full size.
	/// </summary>
	private void RollRandomAppearance(GameObject[] array) {
		List<int> sequence = GetRandomSequence(array);
		float defaultDelay = 1.0f;
		float personalDelay = 0.15f;
		
		for (int i = 0; i < array.Length; i++) {
			int index = sequence[i];
			GameObject target = array[index];
			
			LeanTween.scale(target, Vector3.one, 0.7f)
					.setEase(LeanTweenType.easeOutBounce)
					.setDelay(personalDelay*i + defaultDelay)
					.onComplete = () => {
						target.GetComponent<BoxCollider2D>().enabled = true;
			};
			
		}
	}
	
	/// <summary>
	/// Colliders turn off and tweens are cancelled at once, which stops an icon that is still
	/// popping in. The icons then shrink in random order, 0.15 s apart, with no initial delay.
	/// </summary>
	private void RollRandomDisappearance(GameObject[] array) {
		List<int> sequence = GetRandomSequence(array);
		float personalDelay = 0.15f;
		
		for (int i = 0; i < array.Length; i++) {
			int index = sequence[i];
			GameObject target = array[index];
			
			target.GetComponent<BoxCollider2D>().enabled = false;
			LeanTween.cancel(target);
			LeanTween.scale(target, Vector3.zero, 0.3f)
					.setEase(LeanTweenType.easeOutQuad)
					.setDelay(personalDelay*i);
			
		}
	}
	
}
