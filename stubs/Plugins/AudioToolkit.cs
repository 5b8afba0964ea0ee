// Stand-in for the audio toolkit (AudioController, AudioObject). Not the plugin's code: written from
// the game's calls. No sound is made: it keeps the category volumes, the music playing and every
// item played, so that code and the host can read them.
using System.Collections.Generic;
using UnityEngine;

public class AudioObject
{
	public string audioID;
}

public static class AudioController
{
	static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
	/// <summary>Every item played, oldest first.</summary>
	public static readonly List<string> Played = new List<string>();
	public static string CurrentMusic { get; private set; }

	static AudioController()
	{
		EngineHost.WorldReset += () => { categoryVolumes.Clear(); Played.Clear(); CurrentMusic = null; };
	}

	public static AudioObject Play(string audioID)
	{
		Played.Add(audioID);
		return new AudioObject { audioID = audioID };
	}

	public static AudioObject PlayMusic(string audioID)
	{
		CurrentMusic = audioID;
		return Play(audioID);
	}

	public static void SetCategoryVolume(string name, float volume) { categoryVolumes[name] = volume; }
	public static float GetCategoryVolume(string name) { float v; return categoryVolumes.TryGetValue(name, out v) ? v : 1f; }
}
