/*
 * Tests the pause button and its options panel on Scene4 and in the opening story. The constructor
 * loads the stage with PuzzleStage as its scene script and hands control over through
 * RequestReinstate(true). It also records every OnPause argument, so tests can check the order of
 * pause and resume. Pausing sets the time scale to 0.0001, stops sounds, freezes the walking
 * character, brings the panel to the camera and half-shades the screen. Resuming undoes all of
 * this, and quitting restores the time scale before MainMenu loads.
 */
using System.Collections.Generic;
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The pause button and its panel in a stage, and in the opening story.</summary>
	public class PauseMenuTests : World
	{
		/// <summary>A scene script that opens and closes a puzzle, as Scene3 and Scene4 do.</summary>
		public class PuzzleStage : InteractionBase
		{
			/// <summary>
			/// Lets a test open and close a puzzle on demand.
			/// </summary>
			public void OpenPuzzle() { ActivatePuzzle(); }
			public void ClosePuzzle() { DeactivatePuzzle(); }
		}

		readonly TeamStage stage;
		/// <summary>
		/// The OnPause arguments in order: true on pause, false on resume.
		/// </summary>
		readonly List<bool> pauses = new List<bool>();

		public PauseMenuTests()
		{
			StageScene.Boot();
			stage = TeamStage.Register<PuzzleStage>("Scene4");
			EngineHost.LoadLevel("Scene4");
			EngineHost.Frame();
			stage.interaction.RequestReinstate(true);
			stage.pauseButton.OnPause += paused => pauses.Add(paused);
		}

		void Tap(GameObject go, float seconds) { EngineHost.Tap(go.transform.position); EngineHost.RunSeconds(seconds); }
		float ChickyX { get { return stage.chicky.transform.position.x; } }
		float ShadeAlpha { get { return stage.shade.GetComponent<tk2dSprite>().color.a; } }

		[Fact]
		public void PauseFreezesPlayAndResumeBringsItBackWithItsSounds()
		{
			AudioController.RegisterItem("S4_Birds", "AllSFX", 5f);
			AudioController.Play("S4_Birds");
			// A press and release on the walk area starts Chicky walking, so its walk sound is
			// playing when the pause comes.
			EngineHost.Press(new Vector2(300, -150));
			EngineHost.Frame();
			EngineHost.Release();
			EngineHost.RunSeconds(0.5f);
			Assert.True(AudioController.IsPlaying("Chicky" + StageScene.WalkSound));

			Tap(stage.pauseButton.gameObject, 0.6f);
			Assert.Equal(new[] { true }, pauses);
			// The time scale is 0.0001 rather than 0, yet Chicky's x does not change over a
			// second.
			Assert.Equal(0.0001f, Time.timeScale);
			Assert.False(AudioController.IsPlaying("S4_Birds"));
			Assert.False(AudioController.IsPlaying("Chicky" + StageScene.WalkSound));
			Assert.Equal(stage.camera.transform.position.y, stage.optionsPanel.transform.position.y);
			Assert.Equal(0.5f, ShadeAlpha, 3);
			float frozenAt = ChickyX;
			EngineHost.RunSeconds(1f);
			Assert.Equal(frozenAt, ChickyX);

			// Resume acts on the tap itself, with no wait: OnPause gets false, the time scale is
			// back at 1 and both stopped sounds play again.
			EngineHost.Tap(stage.resume.transform.position);
			Assert.Equal(new[] { true, false }, pauses);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(AudioController.IsPlaying("S4_Birds"));
			Assert.True(AudioController.IsPlaying("Chicky" + StageScene.WalkSound));
			// A pause tap right after resuming raises no event; 0.6 seconds later the panel is
			// back at 800 and the shade is clear.
			EngineHost.Tap(stage.pauseButton.transform.position);
			Assert.Equal(2, pauses.Count);
			EngineHost.RunSeconds(0.6f);
			Assert.Equal(800f, stage.optionsPanel.transform.position.y);
			Assert.Equal(0f, ShadeAlpha);

			// Five more seconds end the walk at 300 with no character sound left playing.
			EngineHost.RunSeconds(5f);
			Assert.Equal(300f, ChickyX);
			Assert.Empty(AudioController.GetPlayingAudioObjectsInCategory("CharacterSFX", false));
		}

		[Fact]
		public void ThePanelsMusicAndSoundButtonsWorkAsInTheMenuAndQuitGoesBackToIt()
		{
			Tap(stage.pauseButton.gameObject, 0.6f);
			Tap(stage.music, 1.1f);
			Assert.Equal("BgmBtn_Off", MenuScene.SpriteOf(stage.music));
			Assert.Equal("Off", PlayerPrefs.GetString("BGM"));
			Assert.Equal(0f, AudioController.GetCategoryVolume("BGM"));
			Tap(stage.sound, 1.1f);
			Assert.Equal("SndBtn_Off", MenuScene.SpriteOf(stage.sound));
			Assert.Equal(0f, AudioController.GetCategoryVolume("AllSFX"));
			Assert.Equal("Scene4", Application.loadedLevelName);
			// Calling Execute with the options panel does not change the loaded level.
			stage.pauseButton.Execute(stage.optionsPanel);
			EngineHost.Frame();
			Assert.Equal("Scene4", Application.loadedLevelName);

			// Quit is pressed and released over two frames rather than tapped.
			EngineHost.Press(stage.quit.transform.position);
			EngineHost.Frame();
			EngineHost.Release();
			EngineHost.Frame();
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		[Fact]
		public void APuzzleLiftsThePauseButtonAndPausingThenLeavesTheShadeOff()
		{
			var puzzleStage = (PuzzleStage)stage.interaction;
			tk2dSprite button = stage.pauseButton.GetComponent<tk2dSprite>();
			float z = stage.pauseButton.transform.position.z;
			puzzleStage.OpenPuzzle();
			// Opening a puzzle raises the button's sorting order to 10, moves it 10 nearer on z
			// and starts PuzzleAmbience; closing the puzzle restores order 3 and the old z.
			Assert.Equal(10, button.SortingOrder);
			Assert.Equal(z - 10f, stage.pauseButton.transform.position.z);
			Assert.Equal("PuzzleAmbience", AudioController.CurrentMusic);

			// With all input blocked the pause button still works, but during a puzzle the shade
			// stays at 0.
			new InputBlocker().BlockAllInput();
			Tap(stage.pauseButton.gameObject, 0.6f);
			Assert.Equal(0f, ShadeAlpha);
			Tap(stage.resume, 0.6f);
			Assert.Equal(1f, Time.timeScale);
			puzzleStage.ClosePuzzle();
			Assert.Equal(3, button.SortingOrder);
			Assert.Equal(z, stage.pauseButton.transform.position.z);
		}

		[Fact]
		public void InTheOpeningStoryThePauseShadesTheStory()
		{
			OpeningStoryScene story = OpeningStoryScene.Register();
			EngineHost.LoadLevel("OpeningStory");
			EngineHost.Frame();
			Tap(story.pauseButton.gameObject, 0.6f);
			Assert.Equal(0.5f, story.shade.GetComponent<tk2dSprite>().color.a, 3);
			Assert.Equal(0.0001f, Time.timeScale);
			// While the story is paused, a right-arrow tap leaves the page at 1.
			Tap(story.right, 0.6f);
			Assert.Equal(1, story.story._current);
		}
	}
}
