using UnityEngine;

/// <summary>
/// Every level change of the game goes through here. The level about to load is recorded as the
/// crash point (Settings.CRASH_INFO), which a normal quit deletes, so the menu can resume a chapter
/// after a crash. Leaving a stage for the menu takes a ChapterTransitionAtMenu along, so that the
/// menu opens at the chapter just played. The developer-mode toggle rides on the scene's camera: it
/// is taken off it first, so that it outlives the scene and finds the next camera.
/// </summary>
public class LoadScreenInitializer : MonoBehaviour {

	public void LoadLevel(string levelName) {
		FindObjectOfType<Settings>().UpdateCrashInfo(levelName);

		if (levelName.Equals(Settings.MAIN_MENU) && FindObjectOfType<MasterScript>() != null) {
			new GameObject("ChapterTransitionAtMenu").AddComponent<ChapterTransitionAtMenu>();
		}

		DeveloperMode developerMode = FindObjectOfType<DeveloperMode>();
		if (developerMode != null) {
			developerMode.SendMessage("GoingToTheNextLevel");
		}

		Application.LoadLevel(levelName);
	}
}
