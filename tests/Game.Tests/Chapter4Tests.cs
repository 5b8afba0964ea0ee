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

		Scene7Scene Barn()
		{
			StageScene.Boot();
			Scene7Scene barn = Scene7Scene.Register();
			EngineHost.LoadLevel("Scene7");
			EngineHost.Frame();
			EngineHost.RunSeconds(2f);
			return barn;
		}

		Puzzle5Scene Ropes { get { return Scene7Scene.RopePuzzle; } }

		[Fact]
		public void Puzzle5SolvesWithExactlyTheHoldingRopesZoomsAndDragsOnlyZoomedIn()
		{
			Scene7Scene barn = Barn();
			var outcomes = new System.Collections.Generic.List<string>();
			barn.stageMaster.SendMessage("StartRopePuzzle");
			EngineHost.RunSeconds(1f);
			Assert.Equal("PuzzleCamera", Camera.main.name);

			Tap(Ropes.solution[0], 0.2f);
			Tap(Ropes.others[0], 0.2f);
			Assert.True(Ropes.solution[0].IsSelected() && Ropes.others[0].IsSelected());
			Tap(Ropes.others[0], 0.2f);
			Assert.False(Ropes.others[0].IsSelected());

			Vector3 home = Ropes.ropes.transform.localPosition;
			EngineHost.Swipe(Ropes.backdrop.transform.position + new Vector3(100, 50), Ropes.backdrop.transform.position + new Vector3(250, 50));
			EngineHost.RunSeconds(0.2f);
			Assert.Equal(home, Ropes.ropes.transform.localPosition);
			Tap(Ropes.zoom.transform, 0.5f);
			Assert.Equal(Vector3.one, Ropes.ropes.transform.localScale);
			Vector2 from = Ropes.backdrop.transform.position + new Vector3(100, 50);
			EngineHost.Press(from);
			EngineHost.Frame();
			for (int step = 1; step <= 10; step++)
			{
				EngineHost.MoveTo(from + new Vector2(40, 30) * step);
				EngineHost.Frame();
			}
			EngineHost.Release();
			EngineHost.Frame();
			Assert.Equal(new Vector3(150, 150), Ropes.ropes.transform.localPosition);
			FingerGestures.Pinch(-20);
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(new Vector3(.6f, .6f, 1), Ropes.ropes.transform.localScale);

			Tap(Ropes.solve.transform, 1f);
			Assert.Equal("Main Camera", Camera.main.name);
			Assert.Contains("S7_RopePuzzleUnsolved", AudioController.Played);
			barn.stageMaster.SendMessage("StartRopePuzzle");
			EngineHost.RunSeconds(1f);
			Tap(Ropes.quit.transform, 1f);
			Assert.Equal(2, AudioController.Played.FindAll(s => s == "S7_RopePuzzleUnsolved").Count);
			barn.stageMaster.SendMessage("StartRopePuzzle");
			EngineHost.RunSeconds(1f);
			Tap(Ropes.reset.transform, 0.2f);
			Assert.False(Ropes.solution[0].IsSelected());
			FingerGestures.Pinch(20);
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(Vector3.one, Ropes.ropes.transform.localScale);
			Tap(Ropes.solution[0], 0.2f);
			Tap(Ropes.solution[1], 0.2f);
			Tap(Ropes.solve.transform, 2f);
			Assert.Equal("S7_HangingHayDrop", barn.scene.hangingHay.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		}
	}
}
