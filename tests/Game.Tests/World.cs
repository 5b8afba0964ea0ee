using System;
using UnityEngine;
using Xunit;

// The engine stand-in's world is one per process: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test starts from an empty world and no saved data.</summary>
	public abstract class World : IDisposable
	{
		// The plugin stand-ins join the engine's frame when first used; starting them here keeps their
		// order in a frame (animators, movie clips, tweens, dialogs, alerts, downloads) the same whichever
		// test runs first.
		static World()
		{
			foreach (Type plugin in new[] { typeof(tk2dSpriteAnimator), typeof(GAFMovieClip), typeof(LeanTween),
				typeof(AndroidPopUpBase), typeof(U3DXT.iOS.GUI.GUIXT), typeof(GooglePlayDownloader) })
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(plugin.TypeHandle);
		}

		protected World()
		{
			EngineHost.Reset();
			PlayerPrefs.DeleteAll();
		}

		/// <summary>The game's scripts threw nothing the test did not expect and clear.</summary>
		public void Dispose()
		{
			Assert.Empty(EngineHost.Errors);
			EngineHost.Reset();
		}

		/// <summary>A scene object with one component, as a scene file would hold it.</summary>
		protected static T Make<T>(string name, Action<T> setUp = null) where T : Component
		{
			T c = new GameObject(name).AddComponent<T>();
			if (setUp != null) setUp(c);
			return c;
		}

		/// <summary>Walks the active character to x on the ground, as a press on the walk area does, and waits for it to stop.</summary>
		protected static void WalkTo(float x)
		{
			EngineHost.Press(new Vector2(x, -150));
			EngineHost.Frame();
			EngineHost.Release();
			EngineHost.RunFrames(2);
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			Assert.True(EngineHost.RunUntil(() => !player.GetComponent<Movement>().IsWalking(), 12f));
			EngineHost.RunSeconds(0.2f);
		}

		/// <summary>A level the test only goes to: its camera, and nothing else.</summary>
		protected static void EmptyScene(string levelName)
		{
			EngineHost.RegisterScene(levelName, () => new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>());
		}
	}
}
