// Stand-in for 2D Toolkit (tk2d sprites, animators, text meshes, camera). Not the plugin's code:
// written from the game's calls. A sprite keeps what it is given; there is no art, so every sprite
// name is a blank placeholder. An animator plays the clips of its library (clip data is art: the
// host supplies it with the scene), advancing in the engine stand-in's plugin step.
using System;
using System.Linq;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public bool FlipX;
	bool flipY;
	public int SortingOrder;
	public tk2dSpriteCollectionData Collection;
	tk2dSpriteDefinition current = new tk2dSpriteDefinition { name = "" };

	/// <summary>Flipping upside down turns the sprite's physics shape (a polygon collider beside it) over too.</summary>
	public bool FlipY
	{
		get { return flipY; }
		set
		{
			PolygonCollider2D shape = value == flipY ? null : GetComponent<PolygonCollider2D>();
			if (shape != null) shape.points = shape.points.Select(p => new Vector2(p.x, -p.y)).ToArray();
			flipY = value;
		}
	}

	public tk2dSpriteDefinition CurrentSprite { get { return current; } }
	public void SetSprite(string spriteName) { current = new tk2dSpriteDefinition { name = spriteName }; }
	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName) { Collection = newCollection; SetSprite(spriteName); }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public Texture[] textures = new Texture[0];
	public Texture2D[] textureInsts = new Texture2D[0];
}

public class tk2dCameraResolutionOverride
{
	public enum AutoScaleMode { None, FitWidth, FitHeight, FitVisible, StretchToFit, ClosestMultipleOfTwo, PixelPerfect, Fill }
	public enum MatchByType { Resolution, AspectRatio, Wildcard }

	public string name = "";
	public int width, height;
	public AutoScaleMode autoScaleMode;
	public MatchByType matchBy;
}

public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraResolutionOverride[] resolutionOverride = new tk2dCameraResolutionOverride[0];

	/// <summary>The override made for the screen's resolution, if any.</summary>
	public tk2dCameraResolutionOverride CurrentResolutionOverride
	{
		get { return System.Array.Find(resolutionOverride, o => o.width == Screen.width && o.height == Screen.height); }
	}
}

public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public bool triggerEvent;
	public int eventInt;
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }

	public string name = "";
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Once;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];

	public tk2dSpriteAnimationFrame GetFrame(int frame) { return frames[frame]; }
	internal bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.LoopSection; } }
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
	public tk2dSpriteAnimationClip GetClipByName(string name) { return clips.FirstOrDefault(c => c.name == name); }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	/// <summary>The clip Play() starts, by its index in the library; it starts by itself when playAutomatically.</summary>
	public int defaultClipId;
	public bool playAutomatically;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	tk2dSpriteAnimationClip clip;
	float clipTime;
	int frame = -1;
	bool playing, paused, restarted;

	static tk2dSpriteAnimator() { EngineHost.PluginUpdate += () => { foreach (var a in FindObjectsOfType<tk2dSpriteAnimator>()) EngineHost.Call(a.Advance); }; }

	public tk2dSpriteAnimationClip CurrentClip { get { return clip; } }
	public tk2dSpriteAnimationClip DefaultClip { get { return Library == null || defaultClipId >= Library.clips.Length ? null : Library.clips[defaultClipId]; } }
	public int CurrentFrame { get { return Math.Max(frame, 0); } }
	public bool Playing { get { return playing; } }
	public bool Paused { get { return paused; } set { paused = value; } }

	public bool IsPlaying(string name) { return playing && clip != null && clip.name == name; }
	public bool IsPlaying(tk2dSpriteAnimationClip clip) { return playing && clip != null && this.clip == clip; }

	void Start() { if (playAutomatically) Play(); }

	public void Play() { if (DefaultClip != null) Play(DefaultClip.name); }
	/// <summary>Starts the clip unless it is already playing; an unknown name is an error and nothing plays.</summary>
	public void Play(string name)
	{
		tk2dSpriteAnimationClip next = Library == null ? null : Library.GetClipByName(name);
		if (next == null) { Debug.LogError("Unable to find clip named '" + name + "' in library"); return; }
		if (IsPlaying(next)) return;
		PlayFromFrame(name, 0);
	}
	public void PlayFromFrame(string name, int startFrame)
	{
		clip = Library == null ? null : Library.GetClipByName(name);
		if (clip == null) { Debug.LogError("Unable to find clip named '" + name + "' in library"); return; }
		playing = true;
		paused = false;
		restarted = true;
		clipTime = startFrame;
		frame = startFrame - 1;
	}
	public void Stop() { playing = false; }
	public void StopAndResetFrame() { playing = false; frame = 0; clipTime = 0; }
	public void Pause() { paused = true; }
	public void Resume() { paused = false; }
	public void SetFrame(int currFrame) { frame = currFrame; clipTime = currFrame; }

	/// <summary>One frame of the player: fires the events of the frames passed, then completes a clip that ran out.</summary>
	void Advance()
	{
		if (!playing || paused || clip == null) return;
		int count = clip.frames.Length;
		tk2dSpriteAnimationClip running = clip;
		if (frame >= 0) clipTime += Time.deltaTime * clip.fps;
		int target = (int)clipTime;
		restarted = false;
		// A clip restarted by an event's handler goes on from the next frame of the player.
		while (frame < target && playing && clip == running && !restarted)
		{
			frame++;
			if (frame >= count && running.Loops && count > 0) { frame = 0; clipTime -= count; target -= count; }
			if (frame >= count)
			{
				frame = count - 1;
				playing = false;
				if (AnimationCompleted != null) AnimationCompleted(this, running);
				return;
			}
			if (running.frames[frame].triggerEvent && AnimationEventTriggered != null) AnimationEventTriggered(this, running, frame);
		}
	}
}
