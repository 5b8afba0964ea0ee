using System.Linq;
using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// The art and audio data a scene carries, in its plainest form: animation clips written
	/// "Name/frames", "Name/frames/eventFrame,eventFrame" or "Name/frames//loop", played at 10 frames
	/// a second, prefabs and audio categories.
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
				fps = Fps,
				wrapMode = part.Length > 3 && part[3] == "loop" ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once,
				frames = Enumerable.Range(0, frames).Select(i => new tk2dSpriteAnimationFrame()).ToArray()
			};
			if (part.Length > 2 && part[2] != "")
				foreach (string e in part[2].Split(',')) clip.frames[int.Parse(e)].triggerEvent = true;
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
