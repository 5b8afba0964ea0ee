/*
 * Plays Chapter 4 through the EngineHost simulation: Scene6, where feathers tickle the eagle, and
 * Scene7, the barn with its rope puzzle, flies and feeding loop. Sky and Barn each boot a stage,
 * load their level and return its handle once it is ready. Each test then taps buttons by field
 * name or position, advances simulated time and asserts on clips, positions, PlayerPrefs
 * achievements, the camera name and AudioController. The rope puzzle opens either through the
 * StartRopePuzzle message or through the _p1Puzzle button, and Ropes reads the puzzle's static
 * handle.
 */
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
			// Scene7 is registered as a factory that makes only an empty "Barn" object, so Scene6
			// can switch to it at its end and the test can see the level change.
			EngineHost.RegisterScene("Scene7", () => new GameObject("Barn"));
			EngineHost.LoadLevel("Scene6");
			EngineHost.Frame();
			// Sky returns only once the wake-up button is shown, within 15 simulated seconds.
			Assert.True(EngineHost.RunUntil(() => StageScene.Shown(sky.wakeUp), 15f));
			return sky;
		}

		[Fact]
		public void Scene6ThreeFeathersTickleTheEagleIntoDroppingTheSistersFewerFail()
		{
			Scene6Scene sky = Sky();
			Tap(sky.wakeUp, 1f);
			Tap(sky.pichin.transform, 1f);
			// Tapping Pichin right after waking earns ACH4_01.
			Assert.Equal(1, PlayerPrefs.GetInt("ACH4_01"));
			EngineHost.RunSeconds(2f);
			Assert.True(StageScene.Shown(sky.pullFeather) && StageScene.Shown(sky.tickle));

			Tap(sky.pullFeather, 5f);
			Tap(sky.tickle, 5f);
			// A single pulled feather is not enough: the tickle fails and Chicky plays the failure
			// clip.
			Assert.Equal("OnEagleFailToTickle", sky.chicky.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			// The failed tickle lost the feather: three more pulls are needed.
			for (int pull = 0; pull < 2; pull++) Tap(sky.pullFeather, 5f);
			// After two more pulls the button is still offered; the third hides it, so three
			// feathers are the count needed.
			Assert.True(StageScene.Shown(sky.pullFeather));
			Tap(sky.pullFeather, 5f);
			Assert.False(StageScene.Shown(sky.pullFeather));
			Tap(sky.tickle, 10f);
			Assert.True(sky.creamSub.renderer.enabled);
			// Once the tickle succeeds, Cream becomes visible and Scene6 moves on to Scene7 within
			// 15 s.
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Scene7", 15f));
		}

		/// <summary>
		/// Unlike Sky, Barn waits no condition, only a fixed 2 s after loading.
		/// </summary>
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

			// Tapping a rope toggles it: any rope can be selected, and a second tap on the same
			// rope deselects it.
			Tap(Ropes.solution[0], 0.2f);
			Tap(Ropes.others[0], 0.2f);
			Assert.True(Ropes.solution[0].IsSelected() && Ropes.others[0].IsSelected());
			Tap(Ropes.others[0], 0.2f);
			Assert.False(Ropes.others[0].IsSelected());

			Vector3 home = Ropes.ropes.transform.localPosition;
			EngineHost.Swipe(Ropes.backdrop.transform.position + new Vector3(100, 50), Ropes.backdrop.transform.position + new Vector3(250, 50));
			EngineHost.RunSeconds(0.2f);
			// A swipe while zoomed out leaves the ropes where they were; dragging works only after
			// zooming in.
			Assert.Equal(home, Ropes.ropes.transform.localPosition);
			Tap(Ropes.zoom.transform, 0.5f);
			Assert.Equal(Vector3.one, Ropes.ropes.transform.localScale);
			Vector2 from = Ropes.backdrop.transform.position + new Vector3(100, 50);
			EngineHost.Press(from);
			EngineHost.Frame();
			// Ten moves of (40, 30), one frame each, carry the finger (400, 300) from the press
			// point. The ropes must end at exactly the asserted (150, 150).
			for (int step = 1; step <= 10; step++)
			{
				EngineHost.MoveTo(from + new Vector2(40, 30) * step);
				EngineHost.Frame();
			}
			EngineHost.Release();
			EngineHost.Frame();
			Assert.Equal(new Vector3(150, 150), Ropes.ropes.transform.localPosition);
			// A pinch of −20 scales the ropes down to 0.6; the later pinch of +20 brings them back
			// to 1.
			FingerGestures.Pinch(-20);
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(new Vector3(.6f, .6f, 1), Ropes.ropes.transform.localScale);

			// Only solution[0] is selected at this point, so solving counts as unsolved and
			// returns to the main camera.
			Tap(Ropes.solve.transform, 1f);
			Assert.Equal("Main Camera", Camera.main.name);
			Assert.Contains("S7_RopePuzzleUnsolved", AudioController.Played);
			barn.stageMaster.SendMessage("StartRopePuzzle");
			EngineHost.RunSeconds(1f);
			Tap(Ropes.quit.transform, 1f);
			// Quitting is also logged as unsolved, which brings the running total to 2.
			Assert.Equal(2, AudioController.Played.FindAll(s => s == "S7_RopePuzzleUnsolved").Count);
			barn.stageMaster.SendMessage("StartRopePuzzle");
			EngineHost.RunSeconds(1f);
			Tap(Ropes.reset.transform, 0.2f);
			Assert.False(Ropes.solution[0].IsSelected());
			FingerGestures.Pinch(20);
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(Vector3.one, Ropes.ropes.transform.localScale);
			// Exactly the two holding ropes, with nothing else selected, solve the puzzle and drop
			// the hanging hay.
			Tap(Ropes.solution[0], 0.2f);
			Tap(Ropes.solution[1], 0.2f);
			Tap(Ropes.solve.transform, 2f);
			Assert.Equal("S7_HangingHayDrop", barn.scene.hangingHay.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		}

		static void Press(float x, float seconds)
		{
			EngineHost.Press(new Vector2(x, -150));
			EngineHost.Frame();
			EngineHost.Release();
			EngineHost.RunSeconds(seconds);
		}

		static string Clip(GameObject go) { return go.GetComponent<tk2dSpriteAnimator>().CurrentClip.name; }

		[Fact]
		public void Scene7PlayedThroughFreesChickyAndLeavesThroughTheManhole()
		{
			Scene7Scene barn = Barn();
			// Turns a button field name into its transform through barn.Button, so taps are made
			// by name.
			System.Func<string, Transform> button = field => barn.Button(field).transform;
			Press(160, 8f);
			Assert.True(StageScene.Shown(barn.Button("_p2Left").GetComponent<HitButton>()));
			// The cow looks at the hay without hiding the floor's buttons.
			Tap(button("_button9"), 3f);
			Assert.True(StageScene.Shown(barn.Button("_p2Left").GetComponent<HitButton>()));

			Tap(button("_p2Left"), 10f);
			// After the bench move, its x must be −450 to one decimal place.
			Assert.Equal(-450f, barn.bench.transform.position.x, 1);
			Tap(button("_p1Up"), 2f);
			// On the bench, no other spot's bench button is offered.
			Assert.False(barn.Button("_p2Right").GetComponent<HitButton>().condition);
			Tap(button("_p1Puzzle"), 3f);
			Assert.Equal("PuzzleCamera", Camera.main.name);
			Tap(Ropes.solution[0], 0.2f);
			Tap(Ropes.solution[1], 0.2f);
			Tap(Ropes.solve.transform, 5f);
			Assert.True(barn.leftCowHead.renderer.enabled);
			Tap(button("_p1Down"), 2f);
			Tap(button("_button4"), 8f);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH4_03"));

			Tap(button("_button2"), 3f);
			// Four feeding rounds: each one leads Cream (library 3) to the plate, fills it with
			// milk and empties it again.
			for (int feed = 1; feed <= 4; feed++)
			{
				Tap(button("_plateButton4"), 14f);
				Assert.Equal(3, barn.cream.GetComponent<Movement>().GetLibrary());
				Tap(button("_button4"), 14f);
				Assert.True(barn.scene._plateHasMilk);
				// The first three feeds use plate button 4 and the fourth uses plate button 3.
				Tap(button(feed < 4 ? "_plateButton4" : "_plateButton3"), 14f);
				Tap(button("_button2"), 12f);
				Assert.False(barn.scene._plateHasMilk);
				// ACH4_02 stays 0 after feeds 1 and 2 and is 1 from feed 3 on.
				Assert.Equal(feed < 3 ? 0 : 1, PlayerPrefs.GetInt("ACH4_02"));
			}
			Assert.Equal(495.4769f, barn.calf.transform.position.x, 1);
			Assert.True(StageScene.Shown(barn.Button("_button7").GetComponent<HitButton>()));

			Tap(button("_p1Right"), 16f);
			Tap(button("_p2Right"), 16f);
			// Two moves to the right bring the bench to x = 530, where _p3Up leads on to buttons 7
			// and 8.
			Assert.Equal(530f, barn.bench.transform.position.x, 1);
			Tap(button("_p3Up"), 3f);
			Tap(button("_button7"), 3f);
			Tap(button("_button8"), 4f);
			Assert.True(barn.chicky.renderer.enabled);
			// Chosen, Chicky cannot open the manhole; Cream can be chosen again.
			Tap(barn.chickyButton.transform, 1.2f);
			Tap(button("_button6"), 12f);
			Tap(barn.creamButton.transform, 1.2f);
			// Choosing Cream makes her the Player, and she can then open the manhole that unlocks
			// Chapter5.
			Assert.Equal("Player", barn.cream.tag);
			Tap(button("_button5"), 6f);
			Tap(button("_button6"), 12f);
			Assert.Equal("Unlocked", PlayerPrefs.GetString("Chapter5"));
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		[Fact]
		public void FliesBuzzOnlyOnScreenAndWhackingBothEarnsTheirAchievement()
		{
			// Both sounds are registered in the AllSFX category before the barn loads, so
			// IsPlaying can report on them.
			AudioController.RegisterItem("S7_Fly1Buzz", "AllSFX", 5f);
			AudioController.RegisterItem("S7_ChickyStruggleInRope", "AllSFX", 5f);
			Scene7Scene barn = Barn();
			EngineHost.RunSeconds(1f);
			Assert.True(AudioController.IsPlaying("S7_Fly1Buzz"));
			Assert.True(AudioController.IsPlaying("S7_ChickyStruggleInRope"));
			Press(160, 8f);
			Press(690, 12f);
			// After the presses at 160 and 690, the buzz stops and is still stopped 2 s later.
			Assert.False(AudioController.IsPlaying("S7_Fly1Buzz"));
			EngineHost.RunSeconds(2f);
			Assert.False(AudioController.IsPlaying("S7_Fly1Buzz"));

			// Fly 2 is whacked first. Fly 1 needs a press at −100 before its collider turns on,
			// and each fly gets up to 2 s to become tappable.
			foreach (GameObject fly in new[] { barn.fly2, barn.fly1 })
			{
				if (fly == barn.fly1) Press(-100, 12f);
				Assert.True(EngineHost.RunUntil(() => fly.GetComponent<BoxCollider2D>().enabled, 2f));
				Tap(fly.transform, 1f);
				Assert.True(fly.GetComponent<S7Flies>().IsDead());
			}
			// ACH4_04 is granted only after both flies are dead.
			Assert.Equal(1, PlayerPrefs.GetInt("ACH4_04"));
			Press(-440, 6f);
			Assert.False(AudioController.IsPlaying("S7_ChickyStruggleInRope"));
			EngineHost.RunSeconds(2.5f);
			// The press at −440 stops Chicky's struggling sound, and it does not restart within
			// the next 2.5 s.
			Assert.False(AudioController.IsPlaying("S7_ChickyStruggleInRope"));
		}
	}
}
