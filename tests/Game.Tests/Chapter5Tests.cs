using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Chapter 5: Scene8.</summary>
	public class Chapter5Tests : World
	{
		readonly Scene8Scene stage;

		public Chapter5Tests()
		{
			StageScene.Boot();
			stage = Scene8Scene.Register();
			AudioController.RegisterItem("SE_EndingCutscene", "Music", 120f);
			EngineHost.LoadLevel("Scene8");
			EngineHost.Frame();
			EngineHost.RunSeconds(4f);
		}

		void Pause(bool paused)
		{
			EngineHost.Tap((paused ? stage.pauseButton.gameObject : stage.resume).transform.position);
			EngineHost.RunSeconds(1f);
		}

		[Fact]
		public void PausingBeforeAndAfterTheEndingPausesAndResumesItsMusic()
		{
			Pause(true);
			Pause(false);
			Assert.False(AudioController.IsPlaying("SE_EndingCutscene"));

			stage.stageMaster.SendMessage("PlayEnding", 0f);
			Assert.True(EngineHost.RunUntil(() => AudioController.IsPlaying("SE_EndingCutscene"), 15f));
			Pause(true);
			Assert.False(AudioController.IsPlaying("SE_EndingCutscene"));
			Pause(false);
			Assert.True(AudioController.IsPlaying("SE_EndingCutscene"));
		}

		int Heard(string sound) { return AudioController.Played.FindAll(s => s == sound).Count; }

		[Fact]
		public void EachUnplugOfThePumpTubeCountsAndTheEighthEarnsItsAchievement()
		{
			for (int unplug = 1; unplug <= 8; unplug++)
			{
				HitButton tube = stage.scene._button2.GetComponent<HitButton>();
				Assert.True(EngineHost.RunUntil(() => StageScene.Shown(tube), 30f));
				int pumpedBefore = Heard("S8_PumpAirDown");
				EngineHost.RunSeconds(1f);
				Assert.Equal(1, Heard("S8_PumpAirDown") - pumpedBefore);
				EngineHost.Tap(tube.transform.position);
				EngineHost.RunSeconds(8f);
				Assert.Equal(unplug < 8 ? 0 : 1, PlayerPrefs.GetInt("ACH5_02"));
			}
		}

		Puzzle6Scene Key { get { return Scene8Scene.KeyPuzzle; } }

		void OpenKeyPuzzle()
		{
			stage.stageMaster.SendMessage("StartUnlatchPuzzle");
			EngineHost.RunSeconds(3f);
			Assert.Equal("PuzzleCamera", Camera.main.name);
		}

		/// <summary>Presses the key and drags it right, a step a frame, then lets go.</summary>
		void PushKey(int frames)
		{
			Vector2 from = Key.key.transform.position;
			EngineHost.Press(from);
			EngineHost.Frame();
			for (int step = 1; step <= frames; step++)
			{
				EngineHost.MoveTo(from + new Vector2(10 * step, 0));
				EngineHost.Frame();
			}
			EngineHost.Release();
			EngineHost.RunFrames(2);
		}

		[Fact]
		public void TheKeyIsPushedByDragsFlipsBackAgainstAWallAndResetsAndQuitFails()
		{
			OpenKeyPuzzle();
			EngineHost.Tap(Key.flip.transform.position);
			EngineHost.RunSeconds(0.5f);
			Assert.False(Key.key.GetComponent<tk2dSprite>().FlipY);
			Assert.Contains("S8P_CannotFlipKey", AudioController.Played);

			float start = Key.key.transform.localPosition.x;
			PushKey(10);
			Assert.True(Key.key.transform.localPosition.x > start + 5);
			EngineHost.Tap(Key.reset.transform.position);
			EngineHost.Frame();
			Assert.Equal(new Vector3(-106, -2, -1), Key.key.transform.localPosition);

			EngineHost.Tap(Key.quit.transform.position);
			EngineHost.RunSeconds(1f);
			Assert.Equal("Main Camera", Camera.main.name);
		}

		[Fact]
		public void PushingTheKeyIntoPlaceOnTheFirstTrySolvesItAndPlaysTheEnding()
		{
			OpenKeyPuzzle();
			PushKey(60);
			EngineHost.RunSeconds(2f);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH5_04"));
			Assert.Equal(1, PlayerPrefs.GetInt("Chapter5_Ending1"));
		}

		[Fact]
		public void CreamWarnsEveryFiveSecondsAndTheFifthWarningClosesThePuzzle()
		{
			OpenKeyPuzzle();
			Assert.True(EngineHost.RunUntil(() => Camera.main.name == "Main Camera", 60f));
			for (int warning = 1; warning <= 4; warning++) Assert.Contains("S8P_Warning" + warning, AudioController.Played);
			Assert.Equal(0, PlayerPrefs.GetInt("Chapter5_Ending1"));
		}
	}
}
