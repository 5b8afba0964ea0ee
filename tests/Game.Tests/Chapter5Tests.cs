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
			EngineHost.RegisterScene("Puzzle6", () => new GameObject("KeyPuzzle"));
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
	}
}
