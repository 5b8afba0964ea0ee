// Stand-in for the GAF converter runtime (Flash animations). Not the plugin's code: written from the
// game's calls. A movie clip holds sequences (name, first and last frame; art data the host supplies
// with the scene) and plays them at its fps in the engine stand-in's plugin step: a frame asked for
// is kept within the current sequence, frame triggers fire as the playhead reaches their frame, a
// sequence ending plays again (Loop) or stops (Once), and the start, stop and sequence-change events
// are raised. The game names the namespaces GAF and GAF.Core in using directives.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GAF.Core
{
	/// <summary>Makes the namespaces GAF and GAF.Core exist, as the game's using directives need.</summary>
	public static class StandIn { }
}

public enum GAFWrapMode { Once, Loop }

public class GAFSequenceData
{
	public string name { get; private set; }
	public uint startFrame { get; private set; }
	public uint endFrame { get; private set; }
	public GAFSequenceData(string name, uint startFrame, uint endFrame) { this.name = name; this.startFrame = startFrame; this.endFrame = endFrame; }
}

public class GAFMovieClip : MonoBehaviour
{
	// The clip's data, set by the host with the scene.
	public float fps = 30f;
	public uint framesCount = 1;
	public GAFWrapMode wrapMode = GAFWrapMode.Loop;
	public List<GAFSequenceData> sequences = new List<GAFSequenceData>();

	public event Action<GAFMovieClip> on_start_play;
	public event Action<GAFMovieClip> on_stop_play;
	public event Action<GAFMovieClip> on_sequence_change;

	GAFSequenceData sequence;
	uint frame = 1;
	float time;
	bool playing;
	int triggerCount;
	readonly Dictionary<string, KeyValuePair<uint, Action<GAFMovieClip>>> triggers = new Dictionary<string, KeyValuePair<uint, Action<GAFMovieClip>>>();

	static GAFMovieClip() { EngineHost.PluginUpdate += () => { foreach (var c in FindObjectsOfType<GAFMovieClip>()) EngineHost.Call(c.Advance); }; }

	public GAFSequenceData currentSequence
	{
		get { return sequence ?? (sequence = new GAFSequenceData("Default", 1, framesCount)); }
	}

	public bool isPlaying() { return playing; }
	public uint getCurrentFrameNumber() { return frame; }
	public void setAnimationWrapMode(GAFWrapMode mode) { wrapMode = mode; }

	public void play()
	{
		if (playing) return;
		playing = true;
		time = 0f;
		if (on_start_play != null) on_start_play(this);
	}

	public void stop()
	{
		if (!playing) return;
		playing = false;
		if (on_stop_play != null) on_stop_play(this);
	}

	/// <summary>Frame numbers are kept within the current sequence: 0 is its first frame.</summary>
	public void gotoAndPlay(uint frameNumber) { frame = Within(frameNumber); time = 0f; play(); }
	public void gotoAndStop(uint frameNumber) { frame = Within(frameNumber); stop(); }
	uint Within(uint frameNumber) { return Math.Min(Math.Max(frameNumber, currentSequence.startFrame), currentSequence.endFrame); }

	/// <summary>Moves to the sequence's first frame; an unknown name is an error and nothing changes.</summary>
	public void setSequence(string sequenceName, bool playImmediately)
	{
		GAFSequenceData next = sequenceName == "Default" ? new GAFSequenceData("Default", 1, framesCount) : sequences.FirstOrDefault(s => s.name == sequenceName);
		if (next == null) { Debug.LogError("GAF: no sequence named '" + sequenceName + "'"); return; }
		sequence = next;
		frame = next.startFrame;
		time = 0f;
		if (on_sequence_change != null) on_sequence_change(this);
		if (playImmediately) play();
	}

	public string addTrigger(Action<GAFMovieClip> callback, uint frameNumber)
	{
		string id = (++triggerCount).ToString();
		triggers[id] = new KeyValuePair<uint, Action<GAFMovieClip>>(frameNumber, callback);
		return id;
	}
	public void removeTrigger(string triggerID) { triggers.Remove(triggerID); }
	public void removeAllTriggers() { triggers.Clear(); }

	void Advance()
	{
		if (!playing) return;
		time += Time.deltaTime * fps;
		while (time >= 1f && playing)
		{
			time -= 1f;
			if (frame >= currentSequence.endFrame)
			{
				if (wrapMode == GAFWrapMode.Once) { stop(); return; }
				frame = currentSequence.startFrame;
			}
			else frame++;
			foreach (var t in triggers.Values.Where(t => t.Key == frame).ToList()) t.Value(this);
		}
	}
}
