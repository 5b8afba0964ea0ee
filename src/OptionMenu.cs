/*
 * Drives the options button. Opening the menu slides optionsParent to the camera's y, fades in a
 * shade, nearly freezes time, and stops playing sound effects while recording their positions.
 * Hiding reverses this and restarts those effects from where they stopped. Panel buttons call
 * Execute to close the menu, toggle BGM or SFX through Settings, or load MainMenu. It also raises
 * OnPause and moves itself forward while the interaction reports a puzzle.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionMenu : MonoBehaviour {
	
	public GameObject optionsParent;
	public GameObject closeButton;
	public GameObject quitButton;
	public GameObject bgmButton;
	public GameObject sfxButton;
	public GameObject shader;
	
	public delegate void OnPauseGameEvent(bool isPaused);
	public event OnPauseGameEvent OnPause;
	
	private InteractionBase interaction;
	private Settings settings;
	
	private bool _optionShown = false;
	private int _optionsButtonOriginalLayer;
	private float _optionsButtonOriginalZLayer;
	
	/// <summary>
	/// Shade alpha while the menu is open.
	/// </summary>
	private float _finalAlpha = 0.5f;
	
	/// <summary>
	/// Parallel lists: entry i of each holds one stopped effect's audio ID and its playback
	/// position in seconds.
	/// </summary>
	private List<string> _pausedAudioList;
	private List<float> _pausedAudioTime;
	
	private void Start () {
		GameObject settingsObject = GameObject.FindGameObjectWithTag("Settings");
		// No StageMaster interaction is looked up in OpeningStory; the shade checks use the scene
		// name there instead.
		if (!Application.loadedLevelName.Equals("OpeningStory")) {
			interaction = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<InteractionBase>();
		}
		
		if(interaction != null) {
			interaction.SendSignalOnPuzzle -= ChangeOptionsParentLayer;
			interaction.SendSignalOnPuzzle += ChangeOptionsParentLayer;
		}
		
		if (settingsObject != null) {
			settings = settingsObject.GetComponent<Settings>();
		}
		
		if (settings.GetBGMToggle()) {
			bgmButton.GetComponent<tk2dSprite>().SetSprite("BgmBtn_On");
		}
		else {
			bgmButton.GetComponent<tk2dSprite>().SetSprite("BgmBtn_Off");
		}
		
		if (settings.GetSFXToggle()) {
			sfxButton.GetComponent<tk2dSprite>().SetSprite("SndBtn_On");
		}
		else {
			sfxButton.GetComponent<tk2dSprite>().SetSprite("SndBtn_Off");
		}
		
		// Saved so that SetOptionToVisible(false) can restore the original sorting order and z.
		_optionsButtonOriginalLayer = this.gameObject.GetComponent<tk2dSprite>().SortingOrder;
		_optionsButtonOriginalZLayer = this.gameObject.transform.position.z;
		
		_pausedAudioList = new List<string>();
		_pausedAudioTime = new List<float>();
	}
	
	private void ChangeOptionsParentLayer (bool puzzleActive) {
		SetOptionToVisible(puzzleActive);
	}
	
	private void OnMouseDown () {
		gameObject.GetComponent<tk2dSprite>().color = new Vector4(165f/255f, 155f/255f, 113f/255f,1);
	}
	
	private void OnMouseExit () {
		gameObject.GetComponent<tk2dSprite>().color = new Vector4(1f,1f,1f,1);
	}
	
	private void OnMouseUp () {
		// Taps are ignored while the panel is still sliding.
		if (LeanTween.isTweening(optionsParent)) {
			return;
		}
		
		RaycastHit2D raycast = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		
		if (raycast.collider != null && raycast.transform.gameObject == this.gameObject) {
			if (!_optionShown) {
				ShowOptionsMenu();
			}
			else {
				HideOptionsMenu();
			}
			
			AudioController.Play("OnTap");
			gameObject.GetComponent<tk2dSprite>().color = new Vector4(255f,255f,255f,255f);			
		}
	}
	
	public void Execute (GameObject source) {
		if (source == closeButton) {
			HideOptionsMenu();
		}
		else if (source == bgmButton) {
			ToggleBGM();
			if (settings.GetBGMToggle()) {
				bgmButton.GetComponent<tk2dSprite>().SetSprite("BgmBtn_On");
			}
			else {
				bgmButton.GetComponent<tk2dSprite>().SetSprite("BgmBtn_Off");
			}
		}
		else if (source == sfxButton) {
			ToggleSFX();
			if (settings.GetSFXToggle()) {
				sfxButton.GetComponent<tk2dSprite>().SetSprite("SndBtn_On");
			}
			else {
				sfxButton.GetComponent<tk2dSprite>().SetSprite("SndBtn_Off");
			}
		}
		else if (source == quitButton) {
			// The panel colliders are disabled so that repeated taps can't start a second load.
			closeButton.GetComponent<BoxCollider2D>().enabled = false;
			quitButton.GetComponent<BoxCollider2D>().enabled = false;
			
			CameraTracker cameraTracker = FindObjectOfType<CameraTracker>();
			
			if (cameraTracker != null) {
				cameraTracker.enabled = false;
			}
			
			// Camera tweens are stopped and time is restored, because the open menu has slowed
			// time to near zero.
			if (LeanTween.isTweening(Camera.main.gameObject)) {
				LeanTween.cancel(Camera.main.gameObject);
			}
			
			if (Time.timeScale < 1f) {
				Time.timeScale = 1f;
			}
			
			LoadScreenInitializer loadScreenInitializer = gameObject.AddComponent<LoadScreenInitializer>();
			loadScreenInitializer.LoadLevel("MainMenu");
		}
	}
	
	private void ShowOptionsMenu () {
		if (OnPause != null) {
			OnPause(true);
		}
		
		GatherAllPlayingSFX();
		
		// Near zero rather than zero, so the game is effectively paused; these tweens use
		// estimated time, so they still run.
		Time.timeScale = 0.0001f;
		
		// The shade fades only when no puzzle is active, or in OpeningStory, where there is no
		// interaction.
		if ((interaction != null && !interaction.PuzzleIsActive()) || Application.loadedLevelName.Equals("OpeningStory")) {
			LeanTween.value(shader, ShadeFader, 0f, _finalAlpha, 0.5f).setUseEstimatedTime(true);
		}
		
		LeanTween.moveY(optionsParent, Camera.main.transform.position.y, 0.5f).setEase(LeanTweenType.easeInOutQuart).setUseEstimatedTime(true);
		
		_optionShown = true;
		optionsParent.GetComponent<BoxCollider2D>().enabled = true;
		closeButton.GetComponent<BoxCollider2D>().enabled = true;
		quitButton.GetComponent<BoxCollider2D>().enabled = true;
		// The button's own collider is off while the menu is open, so closing goes through the
		// close button.
		gameObject.GetComponent<BoxCollider2D>().enabled = false;
	}
	
	private void HideOptionsMenu () {
		if (OnPause != null) {
			OnPause(false);
		}
		
		// Time is restored before tweening, so the hide tweens run on normal scaled time.
		Time.timeScale = 1f;
		ResumeAllPreviouslyPlayingSFX();
		
		if ((interaction != null && !interaction.PuzzleIsActive()) || Application.loadedLevelName.Equals("OpeningStory")) {		
			LeanTween.value(shader, ShadeFader, _finalAlpha, 0f, 0.5f);
		}
		
		LeanTween.moveY(optionsParent, 800f, 0.5f).setEase(LeanTweenType.easeInOutQuart);
		
		_optionShown = false;
		optionsParent.GetComponent<BoxCollider2D>().enabled = false;
		closeButton.GetComponent<BoxCollider2D>().enabled = false;
		quitButton.GetComponent<BoxCollider2D>().enabled = false;
		gameObject.GetComponent<BoxCollider2D>().enabled = true;
		
	}
	
	private void ShadeFader (float value) {
		if (shader != null) {
			shader.GetComponent<tk2dSprite>().color = new Vector4(1f, 1f, 1f, value);
		} 
	}
	
	private void ToggleBGM () {
		settings.SetBGMToggle();
	}
	
	private void ToggleSFX () {
		settings.SetSFXToggle();
	}
	
	public void SetOptionToVisible (bool status) {
		Vector3 p = gameObject.transform.position;
		
		if (status == true) {
			gameObject.GetComponent<tk2dSprite>().SortingOrder = 10;
			// Sorting order 10 and a z lowered by 10 lift the button during a puzzle. Each true
			// call lowers z by 10 again, and false resets z to the saved value.
			gameObject.transform.position = new Vector3(p.x, p.y, p.z - 10f);
		}
		else {
			gameObject.GetComponent<tk2dSprite>().SortingOrder = _optionsButtonOriginalLayer;
			gameObject.transform.position = new Vector3(p.x, p.y, _optionsButtonOriginalZLayer);
		}
	}
	
	private void GatherAllPlayingSFX () {
		_pausedAudioList.Clear();
		_pausedAudioTime.Clear();
		
		foreach (AudioObject ao in AudioController.GetPlayingAudioObjectsInCategory("AllSFX", false)) {
			_pausedAudioList.Add(ao.audioID);
			// Playback position is clip length minus time left; for example, a 3 s clip with 1 s
			// left resumes at 2 s.
			_pausedAudioTime.Add(ao.clipLength - ao.timeUntilEnd);
			// Each effect is stopped with a 0.3 s fade rather than paused.
			ao.Stop(0.3f);
		}
	}
	
	private void ResumeAllPreviouslyPlayingSFX () {
		AudioObject ao;
		
		for (int i = 0; i < _pausedAudioList.Count; ++i) {
			ao = null;
			
			// A character effect that is already playing again is skipped. A restarted one is
			// handed to the Player's Movement, so Movement keeps controlling that sound.
			if (AudioController.GetAudioItem(_pausedAudioList[i]).category.Name.Equals("CharacterSFX")) {
				if (AudioController.IsPlaying(_pausedAudioList[i])) {
					continue;
				}
					
				ao = AudioController.Play(_pausedAudioList[i], 1f, 0f, _pausedAudioTime[i]);
				ao.FadeIn(0.3f);
				GameObject.FindGameObjectWithTag("Player").GetComponent<Movement>().ReplaceAudioObject(ao);
			}
			else {
				// Other effects restart at the Settings SFX max volume from their saved position,
				// fading in over 0.3 s.
				ao = AudioController.Play(_pausedAudioList[i], settings.GetSFXMaxVolume(), 0f, _pausedAudioTime[i]);
				if (ao != null) {					
					ao.FadeIn(0.3f);
				}
			}
		}
	}
}
