using UnityEngine;

/// <summary>
/// Every level change of the game goes through here. The level about to load is recorded as the
/// crash point (Settings.CRASH_INFO), which a normal quit deletes, so the menu can resume a chapter
/// after a crash.
/// </summary>
public class LoadScreenInitializer : MonoBehaviour {

	public void LoadLevel(string levelName) {
		FindObjectOfType<Settings>().UpdateCrashInfo(levelName);

		Application.LoadLevel(levelName);
	}
}
