/*
 * 	MasterScript.cs
 *  Created to initialize the different components of each scene.
 */

using UnityEngine;

public class MasterScript : MonoBehaviour {

public static int CAMERA_ORTHOSIZE = 5;

#region Public Variables
	// Current scene holder.
	public int currentScene;
	
	public InteractionBase interaction;
#endregion

#region PRIVATE Variables
	// Scene name as a string, used for traversing the number part of its name.
	private string sceneName;
	// Attached button to load the scene when needed.
	private HitButton buttonScript;

	public bool _switchWithPlayback = true;

#endregion
	
#region Runtime
	void Awake(){
		// Parseing the current scene's string name to integer and saving the int to currentScene.
		sceneName = Application.loadedLevelName;
		// Only the final character is parsed, so scene numbers are single digits: "Stage3" gives
		// 3, "Stage12" gives 2.
		int lastChar = sceneName.Length - 1;
		currentScene = int.Parse(sceneName[lastChar].ToString());
		
		interaction = gameObject.GetComponent<InteractionBase>();
		if(interaction == null){
			CustomLogger.Log("[MasterScript.cs] Error: InteractionBase.cs / Scene script not found.");
		} else {
			// Automatic initialization of the current floor number, since they all at level 1.
			interaction.UpdateCurrentFloorLevel(1);
		}
		
		// Initializes the Settings object for background music and sound effect settings.
		GameObject settings = GameObject.FindGameObjectWithTag("Settings");
		// The Settings object and its managers are only created when none exist, so they are not
		// duplicated.
		if(settings == null){
		settings = new GameObject("Settings");
		
		settings.AddComponent<Settings>();
		settings.tag = "Settings";
		
		settings.GetComponent<Settings>().UpdateAudioSettings();

		settings.AddComponent<AchievementManager>().Init();
		settings.AddComponent<AchievementSystem>();

		settings.AddComponent<GooglePlayServicesManager>();
		settings.AddComponent<GameCenterManager>();
		}
	}

	void OnDestroy(){
		interaction = null;
	}
	
	// Unloads assets that are no longer referenced.
	public void ReleaseUnusedMemory(){
		Resources.UnloadUnusedAssets();
	}
	
#endregion

	public int GetCurrentScene(){
		return currentScene;
	}

	public void SetSwitchWithPlayback(bool enablePlayback){
		_switchWithPlayback = enablePlayback;
	}

	public bool GetSwitchWithPlayback(){
		return _switchWithPlayback;
	}
}
