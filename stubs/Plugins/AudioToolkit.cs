// Stand-in for the audio toolkit (AudioController, AudioObject, AudioItem, AudioCategory,
// SingletonMonoBehaviour). Not the plugin's code: written from the game's calls. No sound is made: it keeps the categories and their
// volumes, the music playing and every item played; an item plays for its length in real time (the
// host may register items with their category and length; others last one second in "AllSFX").
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
	/// <summary>A category belongs to its parent's too (CharacterSFX to AllSFX, say).</summary>
	public AudioCategory parentCategory;

	internal bool BelongsTo(string name) { return Name == name || (parentCategory != null && parentCategory.BelongsTo(name)); }
}

public class AudioItem
{
	public enum LoopMode { DoNotLoop, LoopSubitem, LoopSequence, PlaySequenceAndLoopLast }

	public string Name;
	public AudioCategory category;
	public float length = 1f;
	public LoopMode Loop = LoopMode.DoNotLoop;
}

public class AudioObject
{
	public string audioID;
	public AudioItem audioItem;
	public float volume = 1f;
	internal float startedAt, pausedAt = -1f;
	internal bool stopped;

	public AudioCategory category { get { return audioItem.category; } }
	public float clipLength { get { return audioItem.length; } }
	float Now { get { return pausedAt >= 0f ? pausedAt : Time.realtimeSinceStartup; } }
	public float timeUntilEnd { get { return Mathf.Clamp(startedAt + clipLength - Now, 0f, clipLength); } }
	public bool IsPaused() { return pausedAt >= 0f && !stopped; }
	/// <summary>Playing until stopped, or until its length has passed unless it loops; a paused object does not play, as in the engine.</summary>
	public bool IsPlaying() { return !stopped && pausedAt < 0f && (audioItem.Loop != AudioItem.LoopMode.DoNotLoop || Now < startedAt + clipLength); }

	public void Pause() { if (pausedAt < 0f) pausedAt = Time.realtimeSinceStartup; }
	public void Unpause()
	{
		if (pausedAt < 0f) return;
		startedAt += Time.realtimeSinceStartup - pausedAt;
		pausedAt = -1f;
	}
	public void Stop() { stopped = true; }
	public void Stop(float fadeOutLength) { stopped = true; }
	public void FadeIn(float fadeInTime) { }
}

/// <summary>A component of which a scene holds one.</summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	public static bool DoesInstanceExist() { return FindObjectOfType<T>() != null; }
}

/// <summary>The toolkit's controller: a scene may hold one; its calls are static and work without it.</summary>
public class AudioController : SingletonMonoBehaviour<AudioController>
{
	static readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();
	static readonly Dictionary<string, AudioItem> items = new Dictionary<string, AudioItem>();
	static readonly List<AudioObject> playing = new List<AudioObject>();
	/// <summary>Every item played, oldest first.</summary>
	public static readonly List<string> Played = new List<string>();
	public static string CurrentMusic { get; private set; }
	static AudioObject music;

	static AudioController()
	{
		EngineHost.WorldReset += () => { categories.Clear(); items.Clear(); playing.Clear(); Played.Clear(); CurrentMusic = null; music = null; };
	}

	public static AudioCategory GetCategory(string name)
	{
		AudioCategory c;
		if (!categories.TryGetValue(name, out c)) categories[name] = c = new AudioCategory { Name = name };
		return c;
	}

	/// <summary>For the host: a category under its parent, as the audio toolkit's data would give it.</summary>
	public static AudioCategory RegisterCategory(string name, string parent)
	{
		AudioCategory c = GetCategory(name);
		c.parentCategory = parent == null ? null : GetCategory(parent);
		return c;
	}

	/// <summary>For the host: an item's category and length, as the audio toolkit's data would give them.</summary>
	public static AudioItem RegisterItem(string audioID, string category, float length, bool loops = false)
	{
		return items[audioID] = new AudioItem { Name = audioID, category = GetCategory(category), length = length, Loop = loops ? AudioItem.LoopMode.LoopSubitem : AudioItem.LoopMode.DoNotLoop };
	}

	public static AudioItem GetAudioItem(string audioID)
	{
		AudioItem item;
		return items.TryGetValue(audioID, out item) ? item : RegisterItem(audioID, "AllSFX", 1f);
	}

	public static void AddToCategory(AudioCategory category, AudioClip clip, string audioID)
	{
		RegisterItem(audioID, category.Name, clip.length);
	}

	public static AudioObject Play(string audioID) { return Play(audioID, 1f, 0f, 0f); }
	public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f)
	{
		Played.Add(audioID);
		var o = new AudioObject { audioID = audioID, audioItem = GetAudioItem(audioID), volume = volume, startedAt = Time.realtimeSinceStartup + delay - startTime };
		playing.Add(o);
		return o;
	}

	/// <summary>Plays when the given object ends.</summary>
	public static AudioObject PlayAfter(string audioID, AudioObject playingAudio)
	{
		return Play(audioID, 1f, playingAudio.timeUntilEnd, 0f);
	}

	public static AudioObject PlayMusic(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f)
	{
		if (music != null) music.Stop();
		CurrentMusic = audioID;
		music = Play(audioID, volume, delay, startTime);
		music.audioItem.Loop = AudioItem.LoopMode.LoopSubitem;
		return music;
	}

	public static bool StopMusic(float fadeOut)
	{
		bool wasPlaying = music != null;
		if (music != null) music.Stop();
		music = null;
		CurrentMusic = null;
		return wasPlaying;
	}

	public static List<AudioObject> GetPlayingAudioObjectsInCategory(string categoryName, bool includePausedAudio)
	{
		return playing.Where(o => (o.IsPlaying() || includePausedAudio && o.IsPaused()) && o.category.BelongsTo(categoryName)).ToList();
	}

	public static bool IsPlaying(string audioID) { return playing.Any(o => o.audioID == audioID && o.IsPlaying()); }
	public static bool Stop(string audioID) { return Stop(audioID, 0f); }
	public static bool Stop(string audioID, float fadeOut)
	{
		var stopping = playing.Where(o => o.audioID == audioID && (o.IsPlaying() || o.IsPaused())).ToList();
		foreach (AudioObject o in stopping) o.Stop();
		return stopping.Count > 0;
	}
	public static void StopAll(float fadeOut)
	{
		foreach (AudioObject o in playing) o.Stop();
		music = null;
		CurrentMusic = null;
	}

	public static void SetCategoryVolume(string name, float volume) { GetCategory(name).Volume = volume; }
	public static float GetCategoryVolume(string name) { return GetCategory(name).Volume; }
}
