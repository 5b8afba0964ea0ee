/*
 * Plays chapter 1 (Scene2, Scene3 and its two puzzles) by simulated taps, presses and swipes, and
 * checks positions, sprites, sounds, cameras and saved values. The constructor boots the stage for
 * every test. Tap, WalkTo and Blocked are the shared input and hit-test helpers. The Scene3 tests
 * chain EnterScene3, which restores the state Scene1 keeps, OpenPuzzle1 and SkipToTheHensRefusal,
 * so that later steps begin where the story puts them. MakeUp and Slide turn a list of colours or
 * moves into taps and swipes on the make-up and sliding puzzles, with PieceAt locating puzzle
 * pieces by their grid cell.
 */
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The rest of chapter 1: Scene2, Scene3 and its two puzzles.</summary>
	public class Chapter1Tests : World
	{
		public Chapter1Tests()
		{
			StageScene.Boot();
		}

		/// <summary>
		/// Taps at the component's world position, then advances the given time so the reaction can
		/// finish.
		/// </summary>
		static void Tap(Component c, float seconds) { EngineHost.Tap(c.transform.position); EngineHost.RunSeconds(seconds); }
		/// <summary>
		/// A walk is a press held for one frame then released, unlike a tap; the run afterwards
		/// gives the character time to arrive.
		/// </summary>
		static void WalkTo(float x, float y, float seconds)
		{
			EngineHost.Press(new Vector2(x, y));
			EngineHost.Frame();
			EngineHost.Release();
			EngineHost.RunSeconds(seconds);
		}
		/// <summary>
		/// True when the top object at that point is the InputBlocker, which means the scene is
		/// holding input during a story.
		/// </summary>
		static bool Blocked(Vector2 p) { return StageScene.Hit(p).name == "InputBlocker"; }

		[Fact]
		public void Scene2ChickyHatchesThenThePuddleLeadsOnToScene3()
		{
			// Scene3 is registered first so that tapping onward can load it.
			Scene3Scene.Register();
			Scene2Scene scene = Scene2Scene.Register();
			EngineHost.LoadLevel("Scene2");
			// At 3 s Chicky is still hidden and input is blocked; by 9 s she has hatched and the
			// walk area is free.
			EngineHost.RunSeconds(3f);
			Assert.False(scene.chicky.renderer.enabled);
			Assert.True(Blocked(new Vector2(100, -150)));

			EngineHost.RunSeconds(6f);
			Assert.True(scene.chicky.renderer.enabled);
			Assert.False(scene.egg.activeSelf);
			Assert.Equal(-150f, scene.chicky.transform.position.y);
			Assert.True(scene.cutscene == null || scene.cutscene.GetComponent<GAFMovieClip>() == null);
			Assert.Null(GameObject.Find("HouseWoodCover"));
			Assert.True(GameObject.Find("CrackedEggShells").renderer.enabled);
			Assert.False(Blocked(new Vector2(100, -150)));
			Assert.False(StageScene.Shown(scene.puddle));

			// Walking to x 330 is what reveals the puddle.
			WalkTo(330, -150, 5f);
			Assert.Equal(330f, scene.chicky.transform.position.x);
			Assert.True(StageScene.Shown(scene.puddle));
			Assert.False(StageScene.Shown(scene.onward));

			// Tapping the puddle moves Chicky to 399, plays the fear sound and only then offers
			// the way onward.
			Tap(scene.puddle, 2f);
			Assert.Equal(399f, scene.chicky.transform.position.x);
			Assert.Contains("S1_ChickyIsAfraidOfWater", AudioController.Played);
			Assert.True(StageScene.Shown(scene.onward));
			Tap(scene.onward, 0.1f);
			Assert.Equal("Scene3", Application.loadedLevelName);
			// Scene2 left its walk sound paused; walking in Scene3 starts its own.
			EngineHost.RunSeconds(1.5f);
			// This walk must run in Scene3 without errors even though Scene2 left its own walk
			// sound paused.
			WalkTo(-250, -150, 6f);
		}

		/// <summary>
		/// The second fence story plays with input free; a walk-area tap skips it, and Chicky walks only once
		/// the scene has given control back, so the fence and the puddle are offered where she stops.
		/// </summary>
		[Fact]
		public void Scene2SkippingTheSecondFenceStoryByAWalkTapGivesTheButtonsBack()
		{
			Scene3Scene.Register();
			Scene2Scene scene = Scene2Scene.Register();
			EngineHost.LoadLevel("Scene2");
			// 9 s is enough for the hatching to finish, as the previous test shows.
			EngineHost.RunSeconds(9f);
			tk2dSpriteAnimator story = scene.chicky.transform.Find("StoryBubble/Story").GetComponent<tk2dSpriteAnimator>();
			WalkTo(330, -150, 5f);
			Tap(scene.fence, 1f);
			// RunUntil returns true once the condition holds within the time limit; the first
			// fence story must release input within 20 s.
			Assert.True(EngineHost.RunUntil(() => !Blocked(new Vector2(100, -150)), 20f));
			Tap(scene.fence, 0f);
			// The second fence story must be playing while the walk area at 385 is already free,
			// which shows it plays without blocking input.
			Assert.True(EngineHost.RunUntil(() => story.IsPlaying("SS2_ThinkOfSister") && !Blocked(new Vector2(385, -150)), 10f));
			// This walk skips the story, and Chicky moves only once the scene gives control back,
			// so she stops at 385.
			WalkTo(385, -150, 8f);
			Assert.Equal(385f, scene.chicky.transform.position.x);
			Assert.True(StageScene.Shown(scene.fence) && StageScene.Shown(scene.puddle));

			Tap(scene.puddle, 2f);
			Assert.Contains("S1_ChickyIsAfraidOfWater", AudioController.Played);
			Tap(scene.onward, 0.1f);
			Assert.Equal("Scene3", Application.loadedLevelName);
		}
	
		/// <summary>
		/// Scene3 loaded as Scene1 and Scene2 leave it: the hay knocked twice and the right hay
		/// checked (the Persistent object Scene1 kept), the egg entered and walked in far enough to
		/// find its sister's egg missing.
		/// </summary>
		Scene3Scene EnterScene3()
		{
			// Kept across the load so Scene3 reads these values: two hay knocks, the right hay
			// checked and the switch on.
			var persistent = new GameObject("Persistent") { tag = "Persistent" }.AddComponent<PersistentScript>();
			persistent.TimesHayKnocked = 2;
			persistent.RightHayChecked = true;
			persistent.SwitchIsOn = true;
			Object.DontDestroyOnLoad(persistent);
			Scene3Scene scene = Scene3Scene.Register();
			EngineHost.LoadLevel("Scene3");
			// Waits 1.5 s before walking; the walk to -250 is what plays the missing-egg sound.
			EngineHost.RunSeconds(1.5f);
			WalkTo(-250, -150, 6f);
			return scene;
		}

		/// <summary>Skips Puzzle1, hears the sister's story, and asks the hen, who refuses.</summary>
		void SkipToTheHensRefusal(Scene3Scene scene)
		{
			// While Puzzle1 is open, the puzzle camera and ambience replace the scene's; Skip must
			// restore both.
			Puzzle1 puzzle = OpenPuzzle1(scene);
			Assert.Equal("PuzzleCamera", Camera.main.name);
			Assert.Equal("PuzzleAmbience", AudioController.CurrentMusic);
			Tap(puzzle.main.transform.Find("Skip"), 1f);
			Assert.Equal("Main Camera", Camera.main.name);
			Assert.Equal("SA_Background", AudioController.CurrentMusic);
			Assert.Null(GameObject.Find("SleepingEgg"));
			EngineHost.RunSeconds(5f);
			Assert.Equal(1, scene.chicky.GetComponent<Movement>().GetLibrary());
			// After the skip the hen agrees, yet ACH_04 stays unearned, so skipping does not award
			// the puzzle achievement.
			Assert.True(scene.scene._hatchingHenAgrees);
			Assert.Equal(0, PlayerPrefs.GetInt("ACH_04"));

			// The hen's refusal is shown by the S3_HatchingHenAll clip, and it is what offers the
			// make-up.
			Tap(scene.henButton, 8f);
			Assert.Equal("S3_HatchingHenAll", scene.hen.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			Assert.True(StageScene.Shown(scene.makeup));
		}

		void OpenMakeup(Scene3Scene scene)
		{
			Tap(scene.makeup, 7f);
			Assert.Equal("PuzzleCamera", Camera.main.name);
		}

		Puzzle1 OpenPuzzle1(Scene3Scene scene)
		{
			// FindObjectOfType returns null if the puzzle has not opened within the 4 s.
			Tap(scene.blockedEgg, 4f);
			return Object.FindObjectOfType<Puzzle1>();
		}

		[Fact]
		public void Scene3PlayedThroughFreesTheEggMakesItUpAndHatchesCream()
		{
			Scene3Scene scene = EnterScene3();
			// The hay sprites are checked at the frames Scene3 sets from the kept hay state.
			Assert.Equal("Tao hay_second drop (18f)_17", MenuScene.SpriteOf(GameObject.Find("TopHayDrop")));
			Assert.Equal("Hay pile (46f)_45", MenuScene.SpriteOf(GameObject.Find("GroundHay2")));
			Assert.False(scene.guide.activeSelf);
			Assert.Contains("S1_EggMissing", AudioController.Played);
			Assert.False(Blocked(new Vector2(0, -150)));
			// An emoticon whose last child has no animator still plays and hides.
			Art.Child(GameObject.Find("Emoticon2"), "Shine", Vector3.zero);

			SkipToTheHensRefusal(scene);
			// The emoticon added without an animator still played and hid, leaving its bubble at
			// scale 0.
			Assert.Equal(0f, GameObject.Find("Emoticon2").transform.Find("Bubble").localScale.x);
			OpenMakeup(scene);
			Assert.Equal("MakeupPuzzle", Camera.main.transform.parent.name);
			// Three black shells out of five make black the majority, which gives colorCode 1 and
			// the black egg sprite.
			MakeUp(Scene3Scene.Makeup, "Black", "Black", "Black", "Grey", "Yellow");
			Tap(Scene3Scene.Makeup.solve.transform, 1f);
			Assert.Equal("Main Camera", Camera.main.name);
			Assert.Equal(1, scene.scene.colorCode);
			Assert.Equal("EggMakeUp_black_StopPushingEgg_6", MenuScene.SpriteOf(scene.chicky.transform.Find("EggAddOn").gameObject));

			// Once the egg is made up, the hen's answer changes: she turns upside down, Cream
			// appears and the exit is offered.
			Tap(scene.henButton, 10f);
			Assert.Equal("S3_HatchingHenUpsideDown", scene.hen.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			Assert.True(scene.cream.renderer.enabled);
			Assert.True(scene.cream.GetComponent<LookAtActiveChar>().enabled);
			Assert.True(StageScene.Shown(scene.exit));

			// Leaving unlocks Chapter2 in PlayerPrefs and returns to the MainMenu level.
			Tap(scene.exit, 8f);
			Assert.Equal("Unlocked", PlayerPrefs.GetString("Chapter2"));
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		/// <summary>Sticks tray shells of the given colours on slots 1 to 5, picking each from the tray then its slot.</summary>
		static void MakeUp(Puzzle3Scene makeup, params string[] colours)
		{
			// Counts shells already taken per colour, so each slot takes the next unused tray
			// shell. Grey, Grey uses tray Grey 0, then Grey 1; TryGetValue leaves n at 0 for a
			// colour not seen yet.
			var used = new System.Collections.Generic.Dictionary<string, int>();
			for (int slot = 1; slot <= colours.Length; slot++)
			{
				string colour = colours[slot - 1];
				int n;
				used.TryGetValue(colour, out n);
				used[colour] = n + 1;
				Tap(makeup.tray[colour][n].transform, 0.1f);
				// Slots are found as offsets from the puzzle root, so the tap follows wherever the
				// root is placed.
				EngineHost.Tap(makeup.root.transform.position + Puzzle3Scene.Slot(slot));
				EngineHost.RunSeconds(0.1f);
			}
		}
	
		/// <summary>
		/// Direction codes used by Slide; any value other than Up, Right or Down swipes left.
		/// </summary>
		const int Up = 1, Right = 2, Down = 3, Left = 4;

		/// <summary>
		/// Scans every piece for the given cell and returns null for an empty cell; Slide would
		/// then throw on that null.
		/// </summary>
		static GameObject PieceAt(int position)
		{
			foreach (P1ItemBehavior piece in Object.FindObjectsOfType<P1ItemBehavior>())
				if (piece.GetPosition() == position) return piece.gameObject;
			return null;
		}

		/// <summary>Presses the piece now at a position (selecting it) and swipes it one way.</summary>
		static void Slide(int position, int direction)
		{
			Vector2 from = PieceAt(position).transform.position;
			// A 100-unit swipe from the piece's centre in the chosen direction.
			Vector2 way = direction == Up ? new Vector2(0, 100) : direction == Right ? new Vector2(100, 0) : direction == Down ? new Vector2(0, -100) : new Vector2(-100, 0);
			EngineHost.Swipe(from, from + way);
			EngineHost.RunSeconds(0.3f);
		}

		[Fact]
		public void Puzzle1PiecesSlideByTheGridRulesAndAnEggPushedOutIsLost()
		{
			Scene3Scene scene = EnterScene3();
			Puzzle1 puzzle = OpenPuzzle1(scene);
			// Opening the puzzle raises the pause button's sorting order to 10; quitting must put
			// it back to 3.
			Assert.Equal(10, scene.pauseButton.GetComponent<tk2dSprite>().SortingOrder);
			Assert.True(puzzle.main.transform.Find("Skip").GetComponent<BoxCollider2D>().enabled);
			Assert.False(puzzle.main.transform.Find("Skip/Mask").gameObject.activeSelf);
			PuzzleGuideBehavior guide = puzzle.main.GetComponentInChildren<PuzzleGuideBehavior>();
			// The guide shows on opening and shrinks to nearly zero within 1 s; tapping Info shows
			// it again at full scale.
			Assert.True(guide.IsGuiding());
			EngineHost.RunSeconds(1f);
			Assert.False(guide.IsGuiding());
			Assert.True(guide.transform.localScale.x < 0.01f);
			Tap(puzzle.main.transform.Find("Info"), 0.4f);
			Assert.True(guide.IsGuiding());
			Assert.Equal(1f, guide.transform.localScale.x);

			GameObject tutorialEgg = PieceAt(19);
			// The tutorial egg at 19 cannot move right. Selecting it leaves only down allowed, and
			// only the down arrow is shown.
			Slide(19, Right);
			Assert.Same(tutorialEgg, PieceAt(19));
			Assert.True(puzzle._canMoveDown);
			Assert.False(puzzle._canMoveUp || puzzle._canMoveRight || puzzle._canMoveLeft);
			Assert.True(puzzle.DownArrow.activeSelf && !puzzle.RightArrow.activeSelf);
			Slide(20, Down);
			Assert.NotNull(PieceAt(20));
			Assert.False(puzzle._canMoveDown);
			Slide(17, Up);
			Assert.NotNull(PieceAt(17));
			Assert.False(puzzle._canMoveLeft || puzzle._canMoveRight || puzzle._canMoveUp);

			GameObject egg = PieceAt(7);
			Vector3 eggAt = egg.transform.position;
			Slide(7, Left);
			Assert.Same(egg, PieceAt(6));
			// One cell is 94 units wide, shown by the egg moving from 7 to 6.
			Assert.Equal(eggAt.x - 94f, egg.transform.position.x);

			// Pushing the tutorial egg down from 19 takes it off the grid: it is deactivated and
			// nothing lands in cell 23.
			Slide(19, Down);
			EngineHost.RunSeconds(1f);
			Assert.False(tutorialEgg.activeSelf);
			Assert.Null(PieceAt(23));
			// A second swipe down with no other piece chosen moves nothing.
			EngineHost.Swipe(tutorialEgg.transform.position, (Vector2)tutorialEgg.transform.position + new Vector2(0, -100));
			EngineHost.RunSeconds(1f);

			// Reset restores the lost egg and returns every moved piece to its starting cell and
			// exact position.
			Tap(puzzle.main.transform.Find("Reset"), 0.3f);
			Assert.True(tutorialEgg.activeSelf);
			Assert.Same(tutorialEgg, PieceAt(19));
			Assert.Same(egg, PieceAt(7));
			Assert.Equal(eggAt, egg.transform.position);

			// Quitting unsolved keeps the hen refusing and leaves the blocked egg on offer.
			Tap(puzzle.main.transform.Find("Quit"), 1f);
			Assert.Equal("Main Camera", Camera.main.name);
			Assert.Equal("SA_Background", AudioController.CurrentMusic);
			Assert.Equal(3, scene.pauseButton.GetComponent<tk2dSprite>().SortingOrder);
			Assert.False(scene.scene._hatchingHenAgrees);
			Assert.True(StageScene.Shown(scene.blockedEgg));
		}

		[Fact]
		public void Puzzle1SolvedWithoutLosingAnEggFreesTheSisterAndEarnsShuffleAround()
		{
			Scene3Scene scene = EnterScene3();
			Puzzle1 puzzle = OpenPuzzle1(scene);
			// Each row is a start cell and a direction, played in order; this sequence solves the
			// puzzle without losing an egg.
			int[,] moves = {
				{ 7, Left }, { 11, Up }, { 7, Up }, { 9, Right }, { 1, Down }, { 5, Down }, { 2, Left }, { 6, Left }, { 3, Left }, { 4, Left },
				{ 12, Up }, { 8, Up }, { 10, Right }, { 2, Down }, { 1, Right }, { 5, Up }, { 9, Up }, { 17, Up }, { 19, Left }, { 18, Left },
				{ 20, Left }, { 19, Left }, { 11, Down }, { 3, Down }, { 2, Right }, { 1, Right }, { 5, Up }, { 4, Down }, { 3, Right }, { 2, Right },
				{ 6, Up }, { 13, Up }, { 17, Up }, { 18, Left }, { 15, Left }, { 14, Down } };
			for (int i = 0; i < moves.GetLength(0); i++)
			{
				Slide(moves[i, 0], moves[i, 1]);
				// The check runs only after move 32 (17 Up), when the piece at 15 sits at the
				// right edge.
				if (i != 32) continue;
				// The 2x2 piece at the right edge, the next row's first cell free, can't go right.
				EngineHost.Tap(PieceAt(15).transform.position);
				EngineHost.RunSeconds(0.1f);
				Assert.False(puzzle._canMoveRight);
			}
			// A solved puzzle closes itself; unlike a skip, it then earns ACH_04 and the hen
			// agrees.
			EngineHost.RunSeconds(1f);
			Assert.Null(Object.FindObjectOfType<Puzzle1>());
			Assert.Equal("Main Camera", Camera.main.name);
			Assert.Null(GameObject.Find("SleepingEgg"));
			EngineHost.RunSeconds(4f);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH_04"));
			Assert.True(scene.scene._hatchingHenAgrees);
		}
	
		[Fact]
		public void Puzzle3ReportsTheMajorityColourQuitAndSkip()
		{
			Scene3Scene scene = EnterScene3();
			SkipToTheHensRefusal(scene);
			Puzzle3Scene makeup = Scene3Scene.Makeup;

			OpenMakeup(scene);
			// With only four slots filled the solve button stays hidden; each placed shell
			// vanishes from the tray and shows its stick on the egg.
			MakeUp(makeup, "Grey", "Grey", "Black", "Yellow");
			Assert.False(makeup.solve.activeSelf);
			Assert.False(makeup.tray["Grey"][0].renderer.enabled);
			Assert.True(makeup.root.transform.Find("GreyStickShells/GreyStick1").gameObject.activeSelf);
			Assert.False(makeup.root.transform.Find("GreyStickShells/GreyStick5").gameObject.activeSelf);
			MakeUp(makeup, "Grey", "Grey", "Black", "Yellow", "Grey");
			// With all five slots filled the solve button appears.
			Assert.True(makeup.solve.activeSelf);
			// A placed shell is replaced by any other colour, and goes back to the tray.
			Tap(makeup.tray["Yellow"][1].transform, 0.1f);
			// Yellow replaces the black shell in slot 3 and black returns to the tray. That leaves
			// three grey and two yellow, which gives colorCode 2 and the blue sprite.
			Tap(makeup.root.transform.Find("BlackStickShells/BlackStick3"), 0.1f);
			Assert.True(makeup.tray["Black"][0].renderer.enabled);
			Assert.True(makeup.root.transform.Find("YellowStickShells/YellowStick3").GetComponent<P3StickShellBehavior>().IsStuckOnEgg());
			Tap(makeup.solve.transform, 1f);
			Assert.Equal(2, scene.scene.colorCode);
			Assert.Equal("EggMakeUp_blue_StopPushingEgg_6", MenuScene.SpriteOf(scene.chicky.transform.Find("EggAddOn").gameObject));

			OpenMakeup(scene);
			// Reset returns the shells and hides solve. Quitting then leaves colorCode at 0, while
			// skipping sets it to 1.
			Tap(makeup.reset.transform, 0.3f);
			Assert.True(makeup.tray["Grey"][0].renderer.enabled);
			Assert.False(makeup.solve.activeSelf);
			Assert.False(makeup.root.transform.Find("GreyStickShells/GreyStick1").gameObject.activeSelf);
			Tap(makeup.quit.transform, 1f);
			Assert.Equal(0, scene.scene.colorCode);
			Assert.Equal("Main Camera", Camera.main.name);

			OpenMakeup(scene);
			Tap(makeup.skip.transform, 1f);
			Assert.Equal(1, scene.scene.colorCode);
		}
	
		[Fact]
		public void TheLightSwitchKeepsItsStateAndFusesAfterTenTaps()
		{
			EnterScene3();
			GameObject lightSwitch = GameObject.Find("Switch");
			PersistentScript persistent = Object.FindObjectOfType<PersistentScript>();
			// The switch starts on because SwitchIsOn was kept as true; each tap flips the kept
			// value.
			Assert.Equal("Switch_On", MenuScene.SpriteOf(lightSwitch));
			Tap(lightSwitch.transform, 0.1f);
			Assert.Equal("Switch_Off", MenuScene.SpriteOf(lightSwitch));
			Assert.False(persistent.SwitchIsOn);
			Tap(lightSwitch.transform, 0.1f);
			Assert.True(persistent.SwitchIsOn);
			// Nine taps in all leave the bulb whole; the tenth fuses it, turns the switch off,
			// earns ACH_01, and later taps keep it off.
			for (int i = 0; i < 7; i++) Tap(lightSwitch.transform, 0.1f);
			Assert.False(persistent._lightbulbIsFused);
			Tap(lightSwitch.transform, 0.5f);
			Assert.True(persistent._lightbulbIsFused);
			Assert.Equal("Switch_Off", MenuScene.SpriteOf(lightSwitch));
			Assert.Equal(1, PlayerPrefs.GetInt("ACH_01"));
			Tap(lightSwitch.transform, 0.1f);
			Assert.Equal("Switch_Off", MenuScene.SpriteOf(lightSwitch));
		}

		[Fact]
		public void TheLightSwitchWorksInAScene3ResumedWithoutTheKeptState()
		{
			// Without the kept Persistent object the switch starts off, so the first tap turns it
			// on and nine more reach the tenth tap that fuses it.
			Scene3Scene.Register();
			EngineHost.LoadLevel("Scene3");
			EngineHost.RunSeconds(1.5f);
			GameObject lightSwitch = GameObject.Find("Switch");
			Tap(lightSwitch.transform, 0.1f);
			Assert.Equal("Switch_On", MenuScene.SpriteOf(lightSwitch));
			for (int i = 0; i < 9; i++) Tap(lightSwitch.transform, 0.1f);
			Assert.Equal("Switch_Off", MenuScene.SpriteOf(lightSwitch));
			Assert.Equal(1, PlayerPrefs.GetInt("ACH_01"));
		}
	}
}
