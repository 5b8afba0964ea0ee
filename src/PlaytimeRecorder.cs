/*
 * Adds up unpaused play time for each scene. It loads the total in Awake under a key built from
 * the loaded level's name and writes it back on quit and on destroy.
 */
using UnityEngine;

public class PlaytimeRecorder : MonoBehaviour
{
	const float ONE_HOUR = 3600f;
	public float _playTime;
	bool _paused = false;

	void Awake()
	{
		_playTime = PlayerPrefs.GetFloat("Playtime_" + Application.loadedLevelName, 0f);
	}

	void Update()
	{
		if(!_paused)
		{
			_playTime += Time.deltaTime;
		}
	}

	public void PauseTimekeeper()
	{
		_paused = true;
	}
	public void UnpauseTimekeeper()
	{
		_paused = false;
	}

	void OnApplicationQuit()
	{
		PlayerPrefs.SetFloat("Playtime_" + Application.loadedLevelName, _playTime);
	}

	void OnDestroy()
	{
		PlayerPrefs.SetFloat("Playtime_" + Application.loadedLevelName, _playTime);
		PlayerPrefs.Save();
	}
}
