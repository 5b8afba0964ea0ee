/*
 * Plays Scene5 through the EngineHost simulation: each step taps a point or presses the floor,
 * advances simulated seconds, then asserts on animation clips, camera names, the AudioController
 * play log and PlayerPrefs. The constructor boots and loads the level, and every test must run
 * Prologue first, because the other steps assume Chicky has appeared and the corgi sleeps. The
 * pipe puzzle opens either through the stage master's message or through button 7. Once it is
 * open, Lay taps pipes into the routes given by the White, Green and Red tables, and the solve,
 * reset, quit and skip buttons report the outcome through sounds and the camera.
 */
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Chapter 3: Scene5, the singing birds and the pipe puzzle.</summary>
	public class Chapter3Tests : World
	{
		/// <summary>
		/// The registered Scene5 handle, through which the tests reach the buttons, characters and
		/// stage master.
		/// </summary>
		readonly Scene5Scene stage;
		readonly System.Collections.Generic.List<int> outcomes = new System.Collections.Generic.List<int>();
		/// <summary>
		/// Reads the static puzzle handle on every access rather than caching it, so each reopening
		/// of the puzzle is checked through whatever Scene5Scene holds at that moment.
		/// </summary>
		Puzzle4Scene Pipes { get { return Scene5Scene.PipePuzzle; } }

		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts from a freshly booted
		/// and loaded Scene5.
		/// </summary>
		public Chapter3Tests()
		{
			StageScene.Boot();
			stage = Scene5Scene.Register();
			EngineHost.LoadLevel("Scene5");
			// Runs one frame so the loaded level has updated once before any test step.
			EngineHost.Frame();
		}

		/// <summary>
		/// Taps at the component's world position, then lets the given seconds pass so that what
		/// the tap started has time to play out before the next assert.
		/// </summary>
		static void Tap(Component c, float seconds) { EngineHost.Tap(c.transform.position); EngineHost.RunSeconds(seconds); }

		/// <summary>The prologue: the corgi yawns and falls asleep while the sisters sneak in.</summary>
		void Prologue()
		{
			// RunUntil returns false if Chicky is still hidden after 40 simulated seconds, which
			// fails the test here instead of letting it run on.
			Assert.True(EngineHost.RunUntil(() => stage.chicky.renderer.enabled, 40f));
			EngineHost.RunSeconds(1f);
			Assert.Equal("S5_CorgiSleeping", stage.corgi.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		}

		/// <summary>Opens the pipe puzzle as Scene5 does once Chicky pumps.</summary>
		void OpenPipePuzzle()
		{
			stage.stageMaster.SendMessage("StartPipePuzzle");
			EngineHost.RunSeconds(1f);
			// The camera switching to PuzzleCamera is the proof that the puzzle actually opened.
			Assert.Equal("PuzzleCamera", Camera.main.name);
		}

		P4PipeBehavior PipeAt(int position)
		{
			// Linear search by pipeLocation: it returns the first pipe at that position, or null
			// when no pipe has it.
			foreach (P4PipeBehavior pipe in Object.FindObjectsOfType<P4PipeBehavior>())
				if (pipe.pipeLocation == position) return pipe;
			return null;
		}

		/// <summary>Turns each listed pipe, tap by tap, to its quadrant: (position, quadrant) pairs.</summary>
		void Lay(params int[] pairs)
		{
			// Walks the flat array two entries at a time: the even entry is a position and the odd
			// entry is its quadrant, so White's leading 43,1 sets pipe 43 to quadrant 1.
			for (int i = 0; i < pairs.Length; i += 2)
			{
				P4PipeBehavior pipe = PipeAt(pairs[i]);
				// A pipe already in its quadrant takes no taps; otherwise each tap turns it once
				// and the quadrant is checked again.
				for (int taps = 0; pipe.GetQuadrant() != pairs[i + 1]; taps++)
				{
					// At most four taps per pipe are allowed; a quadrant still not reached fails
					// the test rather than looping forever.
					Assert.True(taps < 4);
					Tap(pipe, 0.05f);
				}
			}
		}

		/// <summary>
		/// Each route is a list of position/quadrant pairs ending at pipe 7. White is the short
		/// route used to check channelling; Green and Red are the routes the played-through test
		/// uses for ending 1 and ending 2.
		/// </summary>
		static readonly int[] White = { 43,1, 36,3, 37,1, 30,3, 31,1, 24,3, 25,1, 18,3, 19,1, 12,3, 13,1, 6,3, 7,1 };
		static readonly int[] Green = { 43,1, 36,3, 37,1, 30,4, 29,2, 22,3, 23,1, 16,3, 17,1, 10,3, 11,1, 4,3, 5,4, 12,2, 13,1, 6,3, 7,1 };
		static readonly int[] Red = { 43,1, 36,3, 37,1, 30,3, 31,4, 38,2, 39,4, 46,2, 47,1, 40,3, 41,1, 34,3, 35,1, 28,4, 27,2, 20,3, 21,1, 14,4, 13,2, 6,3, 7,1 };

		/// <summary>
		/// Counts every entry in the cumulative play log, so later checks in the same test expect
		/// running totals such as 2 after the second no-water outcome.
		/// </summary>
		int Heard(string sound) { return AudioController.Played.FindAll(s => s == sound).Count; }

		[Fact]
		public void ThePipesCarryTheWaterAlongTheirChainAndTheButtonsReportTheOutcome()
		{
			Prologue();
			OpenPipePuzzle();
			Lay(White);
			Assert.True(EngineHost.RunUntil(() => Pipes.solve.activeSelf, 30f));
			Assert.True(PipeAt(7).IsChanneling());
			EngineHost.RunSeconds(0.6f);
			// Example: 360 − 26/150 × 360 = 360 − 62.4 = 297.6 degrees. The needle's z angle must
			// match this with a precision of 0, that is, after rounding both values.
			Assert.Equal(360f - 26f / 150f * 360f, Pipes.needle.transform.eulerAngles.z, 0);
			Tap(Pipes.solve.transform, 1f);
			Assert.Equal(1, Heard("S5P_ChickyFillsNoWater"));
			Assert.Equal("Main Camera", Camera.main.name);

			OpenPipePuzzle();
			// Reset hides the solve button and stops pipe 7 channelling, so quitting afterwards
			// counts as a second no-water outcome.
			Tap(Pipes.reset.transform, 0.5f);
			Assert.False(Pipes.solve.activeSelf);
			Assert.False(PipeAt(7).IsChanneling());
			Tap(Pipes.quit.transform, 1f);
			Assert.Equal(2, Heard("S5P_ChickyFillsNoWater"));

			OpenPipePuzzle();
			EngineHost.RunSeconds(1.5f);
			// Skip is the only outcome here that plays the water sound, and it sends the bluebird
			// into its ball-dropping clip.
			Tap(Pipes.skip.transform, 1f);
			Assert.Equal(1, Heard("S5P_ChickyFillsWater"));
			Assert.Equal("S5_BirdFlyToDropBall", stage.bluebird.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		}

		[Fact]
		public void SingingTheMelodyOnTheBirdsInTimeEarnsTheSingingAchievement()
		{
			Prologue();
			// The tone table maps note numbers 1 to 3 to the names of the objects tapped for them;
			// index 0 is never used by any note.
			int[] melody = { 3, 2, 1, 2, 3, 3, 3, 2, 2, 2, 3, 3, 3 };
			string[] tone = { "", "Do", "Re", "Mi" };
			// Sings every note of the melody but the last, waits 5.5 s and then sings that last
			// Mi. The achievement stays 0, so a pause this long breaks the melody.
			Sing(tone, 3, 2, 1, 2, 3, 3, 3, 2, 2, 2, 3, 3);
			EngineHost.RunSeconds(5.5f);
			Sing(tone, 3);
			EngineHost.RunSeconds(5.5f);
			Assert.Equal(0, PlayerPrefs.GetInt("ACH3_02"));

			// A wrong Mi, the melody's first note, keeps one tone: the melody goes on from its second note.
			Sing(tone, 3, 2, 1, 2, 3, 3, 3, 3);
			// Skip(melody, 1) gives the remaining twelve notes, which together with the kept Mi
			// complete the melody in time.
			Sing(tone, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(melody, 1)));
			EngineHost.RunSeconds(4f);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH3_02"));
		}

		/// <summary>
		/// A press and release at (x, −150) held for one frame, then the given wait. The tests use
		/// it to point at places on the stage floor.
		/// </summary>
		static void Press(float x, float seconds)
		{
			EngineHost.Press(new Vector2(x, -150));
			EngineHost.Frame();
			EngineHost.Release();
			EngineHost.RunSeconds(seconds);
		}

		/// <summary>
		/// Button(n) indexes stage.buttons, so the numbers in the tests are positions in that
		/// array.
		/// </summary>
		Transform Button(int n) { return stage.buttons[n].transform; }
		static string Clip(GameObject go) { return go.GetComponent<tk2dSpriteAnimator>().CurrentClip.name; }

		[Theory]
		[InlineData(false, 1)]
		[InlineData(true, 2)]
		public void Scene5PlayedThroughEndsWithTheEagleOnEitherEnding(bool highPressure, int ending)
		{
			// The first ending already recorded: the second earns ACH3_03.
			if (highPressure) PlayerPrefs.SetInt("Chapter3_Ending1", 1);
			// Ending 1 is checked with the Green route and normal pressure, ending 2 with the Red
			// route. Only ending 2 also expects the rain animation and ACH3_03.
			Prologue();
			Press(0, 12f);
			Assert.True(StageScene.Shown(stage.buttons[1]) && StageScene.Shown(stage.buttons[2]));

			Tap(Button(1), 5f);
			Assert.True(stage.scene._plugIsOnFloor);
			Tap(Button(2), 5f);
			Assert.True(stage.scene._hasTriggeredPlug);
			Tap(Button(1), 5f);
			Assert.True(GameObject.Find("RightBucket").renderer.enabled);
			Tap(Button(4), 5f);
			Assert.Equal(2, stage.chicky.GetComponent<Movement>().GetLibrary());
			Press(0, 20f);
			Assert.Equal(-138f, stage.chicky.transform.position.x, 0);
			Assert.True(StageScene.Shown(stage.buttons[6]));

			Press(-330, 8f);
			Tap(Button(6), 8f);
			Assert.True(StageScene.Shown(stage.buttons[8]));
			Tap(Button(8), 3f);
			Assert.True(StageScene.Shown(stage.buttons[9]));
			// Button 9 stays shown after its first tap and needs a second tap, followed by a long
			// wait, before Cream ends up struggling in the pail.
			Tap(Button(9), 3f);
			Assert.True(StageScene.Shown(stage.buttons[9]));
			Tap(Button(9), 40f);
			Assert.Equal("StruggleInPail", Clip(stage.cream));

			Tap(stage.bluebird.transform, 12f);
			Assert.True(StageScene.Shown(stage.buttons[11]));
			Tap(Button(11), 8f);
			Assert.True(stage.scene._canNowPump);
			Tap(Button(7), 8f);
			Assert.Equal("PuzzleCamera", Camera.main.name);
			// The chosen route decides the ending: Red gives the high-pressure outcome and Green
			// gives ending 1.
			Lay(highPressure ? Red : Green);
			Assert.True(EngineHost.RunUntil(() => Pipes.solve.activeSelf, 30f));
			EngineHost.RunSeconds(0.6f);
			Tap(Pipes.solve.transform, 12f);
			Assert.True(StageScene.Shown(stage.buttons[13]));
			Assert.False(stage.corgi.activeSelf);
			if (highPressure) Assert.True(stage.rain1.transform.GetChild(0).GetComponent<tk2dSpriteAnimator>().Playing);

			Tap(Button(13), 25f);
			// The key is built from the case, so it reads Chapter3_Ending1 or Chapter3_Ending2.
			Assert.Equal(1, PlayerPrefs.GetInt("Chapter3_Ending" + ending));
			Assert.Equal("Unlocked", PlayerPrefs.GetString("Chapter4"));
			// ACH3_03 is 1 only in the case that set Chapter3_Ending1 before playing, that is,
			// once both endings are recorded.
			Assert.Equal(highPressure ? 1 : 0, PlayerPrefs.GetInt("ACH3_03"));
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		static void Sing(string[] tone, params int[] notes)
		{
			// Looks each tone object up by name on every note and leaves 0.5 s between notes, the
			// pace at which the melody counts as sung in time.
			foreach (int note in notes) Tap(GameObject.Find(tone[note]).transform, 0.5f);
		}
	}
}
