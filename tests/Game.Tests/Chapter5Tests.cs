/*
 * Drives the Scene8 level through an engine host, with each test starting from the world and saved
 * data that the base class resets. The constructor boots the stage, registers the level and the
 * ending music item, loads the level and runs four seconds before any test acts. Helpers build on
 * each other: Use waits for a button to be Shown and then taps it, PickTool opens the toolbox
 * through Use(7), and UseTool calls PickTool and then Use(3). Tests assert on camera names, the
 * played-sound log, movie-clip sequence names and PlayerPrefs keys. Step order matters, because
 * each action changes scene state that later steps read.
 */
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Chapter 5: Scene8.</summary>
	public class Chapter5Tests : World
	{
		/// <summary>
		/// The registered Scene8Scene, whose fields give the buttons, characters and scene script
		/// that the tests tap and inspect.
		/// </summary>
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
			// Pausing taps the pause button and resuming taps the stage's resume object; the one
			// second that follows lets the change take hold before the caller asserts.
			EngineHost.Tap((paused ? stage.pauseButton.gameObject : stage.resume).transform.position);
			EngineHost.RunSeconds(1f);
		}

		[Fact]
		public void PausingBeforeAndAfterTheEndingPausesAndResumesItsMusic()
		{
			Pause(true);
			Pause(false);
			// A pause and resume before the ending must not start the ending music.
			Assert.False(AudioController.IsPlaying("SE_EndingCutscene"));

			stage.stageMaster.SendMessage("PlayEnding", 0f);
			// After PlayEnding is sent with 0 as its argument, the music has up to 15 seconds to
			// start.
			Assert.True(EngineHost.RunUntil(() => AudioController.IsPlaying("SE_EndingCutscene"), 15f));
			Pause(true);
			Assert.False(AudioController.IsPlaying("SE_EndingCutscene"));
			Pause(false);
			Assert.True(AudioController.IsPlaying("SE_EndingCutscene"));
		}

		/// <summary>
		/// Counts every entry in the played log that equals sound, so the difference between two
		/// counts gives the plays in between.
		/// </summary>
		int Heard(string sound) { return AudioController.Played.FindAll(s => s == sound).Count; }

		[Fact]
		public void EachUnplugOfThePumpTubeCountsAndTheEighthEarnsItsAchievement()
		{
			// Each of the eight rounds waits for button 2 and expects exactly one pump sound in
			// the next second. It then taps the button and waits eight seconds. The achievement
			// key reads 0 after rounds 1 to 7 and 1 only after round 8.
			for (int unplug = 1; unplug <= 8; unplug++)
			{
				Assert.True(EngineHost.RunUntil(() => Shown(2), 30f));
				int pumpedBefore = Heard("S8_PumpAirDown");
				EngineHost.RunSeconds(1f);
				Assert.Equal(1, Heard("S8_PumpAirDown") - pumpedBefore);
				EngineHost.Tap(stage.scene._button2.transform.position);
				EngineHost.RunSeconds(8f);
				Assert.Equal(unplug < 8 ? 0 : 1, PlayerPrefs.GetInt("ACH5_02"));
			}
		}

		/// <summary>
		/// Read again on each use rather than stored, so it returns whatever KeyPuzzle currently
		/// holds.
		/// </summary>
		Puzzle6Scene Key { get { return Scene8Scene.KeyPuzzle; } }

		void OpenKeyPuzzle()
		{
			stage.stageMaster.SendMessage("StartUnlatchPuzzle");
			EngineHost.RunSeconds(3f);
			// The puzzle counts as open once, after three seconds, the main camera is named
			// PuzzleCamera.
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
				// Each frame moves the pointer 10 units further right of the press point, so
				// PushKey(10) ends 100 units right and PushKey(60) ends 600 units right.
				EngineHost.MoveTo(from + new Vector2(10 * step, 0));
				EngineHost.Frame();
			}
			EngineHost.Release();
			EngineHost.RunFrames(2);
		}

		[Fact]
		public void TheKeyIsPushedByDragsFlipsBackAgainstAWallAndResetsQuitFailsAndSkipSucceeds()
		{
			OpenKeyPuzzle();
			EngineHost.Tap(Key.flip.transform.position);
			EngineHost.RunSeconds(0.5f);
			// Flipping at the start leaves the sprite unflipped and plays the cannot-flip sound.
			Assert.False(Key.key.GetComponent<tk2dSprite>().FlipY);
			Assert.Contains("S8P_CannotFlipKey", AudioController.Played);

			float start = Key.key.transform.localPosition.x;
			PushKey(10);
			Assert.True(Key.key.transform.localPosition.x > start + 5);
			EngineHost.Tap(Key.reset.transform.position);
			EngineHost.Frame();
			// Reset must put the key back to exactly (-106, -2, -1) within one frame.
			Assert.Equal(new Vector3(-106, -2, -1), Key.key.transform.localPosition);

			EngineHost.Tap(Key.quit.transform.position);
			EngineHost.RunSeconds(1f);
			Assert.Equal("Main Camera", Camera.main.name);
			// Quitting returns to the main camera without saving the first ending.
			Assert.Equal(0, PlayerPrefs.GetInt("Chapter5_Ending1"));

			// Skipped after a failure: the puzzle's ending, without the first-try achievement.
			OpenKeyPuzzle();
			EngineHost.Tap(Key.skip.transform.position);
			EngineHost.RunSeconds(1f);
			Assert.Equal(1, PlayerPrefs.GetInt("Chapter5_Ending1"));
			Assert.Equal(0, PlayerPrefs.GetInt("ACH5_04"));
		}

		/// <summary>
		/// Reads the Scene8 field named "_button" plus i by reflection, so i = 7 reads _button7.
		/// </summary>
		GameObject Button(int i) { return (GameObject)typeof(Scene8).GetField("_button" + i).GetValue(stage.scene); }
		bool Shown(int i) { return StageScene.Shown(Button(i).GetComponent<HitButton>()); }

		/// <summary>Taps a scene button once it has grown in.</summary>
		void Use(int i)
		{
			// The message names the button, so a timeout shows which one; the extra 0.3 seconds
			// precede the tap.
			Assert.True(EngineHost.RunUntil(() => Shown(i), 30f), "button " + i);
			EngineHost.RunSeconds(0.3f);
			EngineHost.Tap(Button(i).transform.position);
		}

		/// <summary>Opens the toolbox, picks the tool and closes it with OK.</summary>
		void PickTool(string tool)
		{
			Use(7);
			// The tool is found by child name under the toolbox, and the tap waits up to 2 seconds
			// for its collider to be enabled.
			Collider2D picked = stage.scene.toolbox.transform.Find(tool).GetComponent<Collider2D>();
			Assert.True(EngineHost.RunUntil(() => picked.enabled, 2f));
			EngineHost.Tap(picked.transform.position);
			EngineHost.Tap(stage.scene.toolbox.transform.Find("OK").position);
			EngineHost.RunSeconds(0.6f);
		}

		static void Switch(GameObject button)
		{
			EngineHost.Tap(button.transform.position);
			EngineHost.RunSeconds(1.2f);
		}

		/// <summary>Both walk to the truck and Chicky climbs on Cream.</summary>
		void ClimbOnCream()
		{
			Use(4);
			Assert.True(EngineHost.RunUntil(() => Shown(5), 30f));
			// After the climb, Cream stands at x 735, compared with 0 decimal places.
			Assert.Equal(735f, stage.cream.transform.position.x, 0);
		}

		/// <summary>Chicky, on Cream, works the latch with the tool.</summary>
		string UseTool(string tool)
		{
			PickTool(tool);
			Use(3);
			EngineHost.RunSeconds(1f);
			// Returns the name of Chicky's current sequence one second after the latch is used.
			return stage.scene.chickyStorySub.currentSequence.name;
		}

		[Fact]
		public void ByThePuzzleTheLatchesOpenWithTheRightToolsAndTheKeyPushedHomeEndsTheChapter()
		{
			ClimbOnCream();
			// Hammer fails; Top plays Unlock2; Wrench fails. Button 6 stays hidden until Btm plays
			// Unlock1_2, after which buttons 6 and 8 open the puzzle and 60 drag steps push the
			// key home.
			Assert.Equal("Fail_Hammer1", UseTool("Hammer"));
			Assert.Contains("S8_IncorrectTool", AudioController.Played);
			Assert.Equal("Unlock2", UseTool("Top"));
			Assert.Equal("Fail_Wrench2", UseTool("Wrench"));
			Assert.False(Shown(6));
			Assert.Equal("Unlock1_2", UseTool("Btm"));
			Use(6);
			Use(8);
			EngineHost.RunSeconds(3f);
			Assert.Equal("PuzzleCamera", Camera.main.name);
			PushKey(60);
			EngineHost.RunSeconds(2f);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH5_04"));
			Assert.Equal(1, PlayerPrefs.GetInt("Chapter5_Ending1"));

			// After the ending, the test waits for the cutscene collider and checks ACH0_03;
			// tapping the collider must lead to MainMenu.
			Assert.True(EngineHost.RunUntil(() => stage.scene.cutsceneCollider.enabled, 30f));
			Assert.Equal(1, PlayerPrefs.GetInt("ACH0_03"));
			EngineHost.Tap(stage.scene.cutsceneCollider.transform.position);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", 10f));
		}

		[Fact]
		public void ByTheKeyCreamStealsItWhileTheFarmerFeedsTheCowAndChickyUnlocksTheCage()
		{
			// Starts with Chapter5_Ending1 already saved, then quits the key puzzle and follows
			// the other route to Chapter5_Ending2.
			PlayerPrefs.SetInt("Chapter5_Ending1", 1);
			ClimbOnCream();
			UseTool("Top");
			UseTool("Btm");
			Use(6);
			Use(8);
			EngineHost.RunSeconds(3f);
			EngineHost.Tap(Key.quit.transform.position);

			// The farmer walks behind the truck to feed the cow; Cream sends the bluebird for his key.
			Assert.True(EngineHost.RunUntil(() => Shown(11), 30f));
			// Chicky, held under the truck, is not offered the climb on Cream, who walks away.
			Assert.False(Shown(4));
			Switch(stage.creamButton);
			// Switching gives Cream the Player tag, and the climb button still stays hidden.
			Assert.Equal("Player", stage.cream.tag);
			Assert.False(Shown(4));
			Use(11);
			Assert.True(EngineHost.RunUntil(() => !stage.scene._farmerHasKey, 30f));
			// Using button 11 must clear _farmerHasKey and leave the farmer's clip in
			// FeedCowLoop_noKey.
			Assert.Equal("FeedCowLoop_noKey", stage.scene.farmerSub.GetComponent<GAFMovieClip>().currentSequence.name);
			Assert.Contains("S8_StealKey", AudioController.Played);
			// Chicky, under the truck, unplugs the tube: the farmer walks back and Chicky may go.
			Switch(stage.chickyButton);
			Use(2);
			EngineHost.RunSeconds(8f);
			// With the rod, together at the birdhouse, Chicky fights the bluebird; Cream shakes it and he gets the key.
			PickTool("Bar");
			WalkTo(stage.cream.transform.position.x + 10);
			Use(1);
			Use(9);
			// The test waits first for the key flag and then for Chicky's renderer to show again;
			// the tool icon must then show the key sprite.
			Assert.True(EngineHost.RunUntil(() => stage.scene._chickyHasKey, 30f));
			Assert.True(EngineHost.RunUntil(() => stage.chicky.renderer.enabled, 30f));
			Assert.Equal("ToolIcon_Key", stage.scene.toolIcon.GetComponent<tk2dSprite>().CurrentSprite.name);

			WalkTo(stage.cream.transform.position.x + 10);
			Use(4);
			Use(6);
			Use(12);
			// Button 12 saves both Chapter5_Ending2 and ACH5_03.
			Assert.Equal(1, PlayerPrefs.GetInt("Chapter5_Ending2"));
			Assert.Equal(1, PlayerPrefs.GetInt("ACH5_03"));
			Assert.True(EngineHost.RunUntil(() => stage.scene.cutsceneCollider.enabled, 30f));
			EngineHost.Tap(stage.scene.cutsceneCollider.transform.position);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", 10f));
		}

		/// <summary>The climb on Cream is Chicky's: with Cream played it is not offered, so she cannot start it apart from him.</summary>
		[Fact]
		public void TheClimbOnCreamIsOfferedOnlyWithChickyPlayed()
		{
			// Button 4 is shown at the start, hidden after switching to Cream and walking to -120,
			// and shown again after switching back.
			Assert.True(Shown(4));
			Switch(stage.creamButton);
			WalkTo(-120);
			Assert.False(Shown(4));
			Switch(stage.chickyButton);
			Assert.True(Shown(4));
		}

		[Fact]
		public void CreamWarnsEveryFiveSecondsAndTheFifthWarningClosesThePuzzle()
		{
			OpenKeyPuzzle();
			// With the puzzle left untouched, the test waits up to 60 seconds for the main camera.
			// All four warnings must have played, and the ending key must stay at 0.
			Assert.True(EngineHost.RunUntil(() => Camera.main.name == "Main Camera", 60f));
			for (int warning = 1; warning <= 4; warning++) Assert.Contains("S8P_Warning" + warning, AudioController.Played);
			Assert.Equal(0, PlayerPrefs.GetInt("Chapter5_Ending1"));
		}
	}
}
