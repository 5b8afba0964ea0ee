/*
 * Keeps one object alive across scenes that cycles three display states when tapped: normal shows
 * the UI and hides developer objects, developer shows both, and video hides both. On each scene
 * load it parents itself to the main camera and re-collects the option button, the character UI
 * and every object tagged DeveloperMode. It then reapplies the current mode, so the choice carries
 * across scenes.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeveloperMode : MonoBehaviour {
	private const int NORMAL_MODE = 0;
	private const int DEVELOPER_MODE = 1;
	private const int VIDEO_MODE = 2;
	
	private Transform _sceneCam;
	private Transform _optionButton;
	private Transform _characterUI;
	
	private List<GameObject> _uiContainer;
	private List<GameObject> _devContainer;
	
	private int mode;
			
	private void Start () {
		DontDestroyOnLoad(gameObject);
		_uiContainer = new List<GameObject>();
		_devContainer = new List<GameObject>();
		// Start runs the load setup directly for the scene the object starts in, after the lists
		// exist, because that setup clears and fills them.
		OnLevelWasLoaded(0);		
	}
	
	private void GoingToTheNextLevel () {
		transform.parent = null;
	}
	
	private void OnLevelWasLoaded (int level) {
		// Nothing is rebuilt in a scene named EmptyScene, so the previous parent and lists stay as
		// they were.
		if (Application.loadedLevelName.Equals("EmptyScene")) {
			return;
		}
		
		_sceneCam = GameObject.FindGameObjectWithTag("MainCamera").transform;
		transform.parent = _sceneCam;
		// Sits at a fixed offset in the camera's local space, with z taken from the camera's own
		// local z plus one.
		transform.localPosition = new Vector3(-470f, 345f, _sceneCam.localPosition.z + 1f);
		
		_uiContainer.Clear();
		_devContainer.Clear();
		
		Transform optionMenu = _sceneCam.FindChild("OptionMenu");
		if (optionMenu != null) {
			_optionButton = optionMenu.FindChild("OptionButton");
		}
		_characterUI = _sceneCam.FindChild("UI");
		
		if (_optionButton != null) {
			_uiContainer.Add(_optionButton.gameObject);
		}
		
		if (_characterUI != null) {
			_uiContainer.Add(_characterUI.gameObject);
		}
		
		foreach(GameObject obj in GameObject.FindGameObjectsWithTag("DeveloperMode")) {
			_devContainer.Add(obj);
		}
		
		UIAligner uiAligner = transform.GetComponent<UIAligner>();
		if (uiAligner != null) {
			uiAligner.Realign();
		}
		
		Refresh();
	}
	
	private void OnMouseUp () {
		RaycastHit2D raycast = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		
		// Counts the tap only when the 2D raycast hits this object's own collider.
		if (raycast.collider != null && raycast.transform == this.transform) {
			SetDeveloperMode(mode + 1);
		}
	}
	
	public void SetDeveloperMode (int newMode) {
		// Values above VIDEO_MODE wrap to NORMAL_MODE, so taps cycle 0, 1, 2, 0.
		if (newMode > VIDEO_MODE) {
			mode = NORMAL_MODE;
		}
		else {
			mode = newMode;
		}
		
		switch (mode) {
			case NORMAL_MODE:
				ActivateNormalMode();
				break;
				
			case DEVELOPER_MODE:
				ActivateDeveloperMode();
				break;
				
			case VIDEO_MODE:
				ActivateVideoMode();
				break;
				
			default:
				break;
		}
	}
	
	private void Refresh () {
		SetDeveloperMode(mode);
	}
	
	private void ActivateNormalMode () {
		foreach (GameObject ui in _uiContainer) {
			ui.SetActive(true);
		}
		
		foreach (GameObject dev in _devContainer) {
			dev.SetActive(false);
		}
	}
	
	private void ActivateDeveloperMode () {
		foreach (GameObject ui in _uiContainer) {
			ui.SetActive(true);
		}
		
		foreach (GameObject dev in _devContainer) {
			dev.SetActive(true);
		}
	}
	
	private void ActivateVideoMode () {
		foreach (GameObject ui in _uiContainer) {
			ui.SetActive(false);
		}
		
		foreach (GameObject dev in _devContainer) {
			dev.SetActive(false);
		}
	}
}
