// Stand-in for the Unity engine (UnityEngine): randomness, device facts, textures, audio sources and
// the attributes the game's scripts carry. Not Unity's code: written from the game's calls.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random random = new System.Random(0);
		/// <summary>The host's seed, so that a run can be repeated.</summary>
		public static void InitState(int seed) { random = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
		public static float value { get { return (float)random.NextDouble(); } }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get; internal set; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureFormat
	{
		Alpha8, ARGB4444, RGB24, RGBA32, ARGB32, RGB565, DXT1, DXT5, PVRTC_RGB2, PVRTC_RGBA2, PVRTC_RGB4, PVRTC_RGBA4,
		ETC_RGB4, ATC_RGB4, ATC_RGBA8, BGRA32, ATF_RGB_DXT1, ATF_RGBA_JPG, ATF_RGB_JPG
	}

	public class Texture : Object
	{
		public FilterMode filterMode;
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = true)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			int levels = 1;
			for (int side = Math.Max(width, height); mipmap && side > 1; side /= 2) levels++;
			mipmapCount = levels;
		}
	}

	/// <summary>Draws nothing: keeps whether it would draw.</summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		/// <summary>Whether the main camera sees it, as of the last frame.</summary>
		public bool isVisible { get; internal set; }
	}

	public class MeshRenderer : Renderer { }

	/// <summary>A 3D box collider: the game reads only its centre (snapping spots).</summary>
	public class BoxCollider : Component
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	/// <summary>A sound asset: a name and a length; there is no sound data.</summary>
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
	}

	/// <summary>No sound here: marks the camera that would hear.</summary>
	public class AudioListener : Behaviour { }

	/// <summary>No sound here: a source only marks where the audio toolkit would play.</summary>
	public class AudioSource : Behaviour { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}
}
