using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Chapter 4: Scene6 on the eagle, Scene7 in the barn and the rope puzzle.</summary>
	public class Chapter4Tests : World
	{
		static void Tap(Component c, float seconds) { EngineHost.Tap(c.transform.position); EngineHost.RunSeconds(seconds); }

		Scene6Scene Sky()
		{
			StageScene.Boot();
			Scene6Scene sky = Scene6Scene.Register();
			EngineHost.RegisterScene("Scene7", () => new GameObject("Barn"));
			EngineHost.LoadLevel("Scene6");
			EngineHost.Frame();
			Assert.True(EngineHost.RunUntil(() => StageScene.Shown(sky.wakeUp), 15f));
			return sky;
		}

		[Fact]
		public void Scene6ThreeFeathersTickleTheEagleIntoDroppingTheSistersFewerFail()
		{
			Scene6Scene sky = Sky();
			Tap(sky.wakeUp, 1f);
			Tap(sky.pichin.transform, 1f);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH4_01"));
			EngineHost.RunSeconds(2f);
			Assert.True(StageScene.Shown(sky.pullFeather) && StageScene.Shown(sky.tickle));

			Tap(sky.pullFeather, 5f);
			Tap(sky.tickle, 5f);
			Assert.Equal("OnEagleFailToTickle", sky.chicky.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			// The failed tickle lost the feather: three more pulls are needed.
			for (int pull = 0; pull < 2; pull++) Tap(sky.pullFeather, 5f);
			Assert.True(StageScene.Shown(sky.pullFeather));
			Tap(sky.pullFeather, 5f);
			Assert.False(StageScene.Shown(sky.pullFeather));
			Tap(sky.tickle, 10f);
			Assert.True(sky.creamSub.renderer.enabled);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Scene7", 15f));
		}
	}
}
