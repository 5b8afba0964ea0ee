using System.Linq;
using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// The art and audio data a scene carries, in its plainest form: animation clips written
	/// "Name/frames", "Name/frames/eventFrame,eventFrame" (an event's number after a colon,
	/// "Name/frames/2:1,4:2") or "Name/frames//loop", played at 10 frames
	/// a second unless a fifth part gives the rate ("Name/300///100"), GAF movie clips, prefabs and
	/// audio categories.
	/// </summary>
	public static class Art
	{
		public const float Fps = 10f;

		public static tk2dSpriteAnimationClip Clip(string spec)
		{
			string[] part = spec.Split('/');
			int frames = int.Parse(part[1]);
			var clip = new tk2dSpriteAnimationClip
			{
				name = part[0],
				fps = part.Length > 4 ? float.Parse(part[4]) : Fps,
				wrapMode = part.Length > 3 && part[3] == "loop" ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once,
				frames = Enumerable.Range(0, frames).Select(i => new tk2dSpriteAnimationFrame()).ToArray()
			};
			if (part.Length > 2 && part[2] != "")
				foreach (string e in part[2].Split(','))
				{
					string[] at = e.Split(':');
					tk2dSpriteAnimationFrame frame = clip.frames[int.Parse(at[0])];
					frame.triggerEvent = true;
					if (at.Length > 1) frame.eventInt = int.Parse(at[1]);
				}
			return clip;
		}

		/// <summary>A sprite with an animator whose library holds the clips; the first is the default.</summary>
		public static tk2dSpriteAnimator Animated(GameObject go, params string[] clips)
		{
			if (go.GetComponent<tk2dSprite>() == null) go.AddComponent<tk2dSprite>();
			var library = go.AddComponent<tk2dSpriteAnimation>();
			library.clips = clips.Select(Clip).ToArray();
			var animator = go.AddComponent<tk2dSpriteAnimator>();
			animator.Library = library;
			return animator;
		}

		/// <summary>More clips for an animator's library.</summary>
		public static void AddClips(GameObject go, params string[] clips)
		{
			var library = go.GetComponent<tk2dSpriteAnimation>();
			library.clips = library.clips.Concat(clips.Select(Clip)).ToArray();
		}

		/// <summary>A GAF movie clip holding the named sequences one after another, each of the given length.</summary>
		public static GAFMovieClip Movie(GameObject go, float fps, GAFWrapMode wrap, int framesEach, params string[] sequences)
		{
			var clip = go.AddComponent<GAFMovieClip>();
			clip.fps = fps;
			clip.wrapMode = wrap;
			for (int i = 0; i < sequences.Length; i++)
				clip.sequences.Add(new GAFSequenceData(sequences[i], (uint)(i * framesEach + 1), (uint)((i + 1) * framesEach)));
			clip.framesCount = (uint)(System.Math.Max(1, sequences.Length) * framesEach);
			return clip;
		}

		public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = localPosition;
			return go;
		}

		/// <summary>
		/// The achievement pop-up (children "Icon" and "Text"), the walk area's tap marker, and the
		/// audio categories: the characters' sounds are sound effects too.
		/// </summary>
		public static void Register()
		{
			AudioController.RegisterCategory("CharacterSFX", "AllSFX");
			EngineHost.RegisterResource("Prefabs/Achievement_SmallerFont", EngineHost.MakePrefab(() =>
			{
				var popup = new GameObject("Achievement_SmallerFont");
				popup.transform.localScale = Vector3.zero;
				Child(popup, "Icon", Vector3.zero).AddComponent<tk2dSprite>();
				Child(popup, "Text", Vector3.zero).AddComponent<tk2dTextMesh>();
				return popup;
			}));
			EngineHost.RegisterResource("Prefabs/TapPopup", EngineHost.MakePrefab(() =>
			{
				var tap = new GameObject("TapPopup");
				tap.AddComponent<tk2dSprite>();
				return tap;
			}));
		}
	}
}
