/*
 * Plays chapter 2 (Scene4 and the ant tunnel puzzle) through simulated input. The constructor
 * boots the stage, registers Scene4, loads it and runs one frame, so every test starts in a live
 * Scene4. OpenAntsPuzzle opens the puzzle by the message the scene itself sends, and PointArrows
 * taps each junction's arrow until it points where a test wants; Straight gives the layout that
 * catches all fifteen ants. FreeCream plays the opening that the worm and play-through tests
 * share. Counter, X and Visible read results back from the puzzle text, positions and worm state.
 */
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Chapter 2: Scene4 and the ant tunnel puzzle.</summary>
	public class Chapter2Tests : World
	{
		readonly Scene4Scene stage;
		Puzzle2Scene Ants { get { return Scene4Scene.AntsPuzzle; } }

		public Chapter2Tests()
		{
			StageScene.Boot();
			stage = Scene4Scene.Register();
			EngineHost.LoadLevel("Scene4");
			EngineHost.Frame();
		}

		static void Tap(Component c, float seconds) { EngineHost.Tap(c.transform.position); EngineHost.RunSeconds(seconds); }

		/// <summary>Opens the ants puzzle as Scene4 does once the sisters find the nest.</summary>
		void OpenAntsPuzzle()
		{
			// Sends the message the scene uses to open the puzzle; the puzzle camera is active by
			// 2.6 s.
			stage.stageMaster.SendMessage("StartAntsPuzzle");
			EngineHost.RunSeconds(2.6f);
			Assert.Equal("PuzzleCamera", Camera.main.name);
		}

		/// <summary>Turns each junction's arrow, tap by tap, to the junction given for it.</summary>
		void PointArrows(params int[] toByJunction)
		{
			// Junctions are numbered 1 to 14, so index 0 is ignored and a negative target leaves
			// that arrow alone. Each tap moves an arrow to its next tunnel, and an arrow has three
			// to cycle through, so needing more than three taps means the target is not one of its
			// tunnels.
			for (int n = 1; n <= 14; n++)
			{
				if (toByJunction[n] < 0) continue;
				for (int taps = 0; Ants.arrows[n].GetPointingDirection() != toByJunction[n]; taps++)
				{
					Assert.True(taps < 3);
					Tap(Ants.arrows[n], 0.05f);
				}
			}
		}

		/// <summary>
		/// Points junction n at n + 1, from 1 to 2 up to 14 to 15; the first entry is the ignored
		/// index 0.
		/// </summary>
		static int[] Straight() { return new[] { -1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 }; }
		/// <summary>
		/// The counter reads caught over fifteen, for example 1 / 15 before a run.
		/// </summary>
		string Counter { get { return Ants.counter.GetComponent<tk2dTextMesh>().text; } }

		[Fact]
		public void ArrowsCycleThroughTheirTunnelsAndTheStraightPathCatchesAllFifteenAnts()
		{
			OpenAntsPuzzle();
			P2ArrowBehavior first = Ants.arrows[1];
			int before = first.GetPointingDirection();
			int[] paths = Ants.puzzle.GetPaths(1);
			Assert.Equal(new[] { 0, 2, 7 }, paths);
			Tap(first, 0.05f);
			// A tap takes the next tunnel in the list, wrapping around: from 7 the next is 0.
			Assert.Equal(paths[(System.Array.IndexOf(paths, before) + 1) % 3], first.GetPointingDirection());
			Assert.Contains("P2_SwitchArrow", AudioController.Played);

			PointArrows(Straight());
			// The straight path catches ants over time: 3 by 3.5 s, all 15 after 21 s more, then
			// ACH2_04. Within 4 s the puzzle closes and its container is gone.
			Assert.Equal("1 / 15", Counter);
			Tap(Ants.solve.transform, 3.5f);
			Assert.Equal("3 / 15", Counter);
			EngineHost.RunSeconds(21f);
			Assert.Equal("15 / 15", Counter);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH2_04"));
			EngineHost.RunSeconds(4f);
			Assert.Equal("Main Camera", Camera.main.name);
			Assert.Null(GameObject.FindGameObjectWithTag("PuzzleContainer"));
		}

		[Fact]
		public void AReusedTunnelCollapsesTooFewAntsAreNotEnoughAndTheButtonsWork()
		{
			OpenAntsPuzzle();
			int[] back = Straight();
			// Pointing junction 1 back at 0 reuses a tunnel. The rocks fall, Cream plays her fail
			// clip, and after 2 s the queen is back at the start.
			back[1] = 0;
			PointArrows(back);
			Tap(Ants.solve.transform, 3.5f);
			Assert.True(Ants.rocks.isPlaying() || Ants.rocks.getCurrentFrameNumber() > 1);
			Assert.Equal("Cream_Fail", Ants.cream.currentSequence.name);
			EngineHost.RunSeconds(2f);
			Assert.Equal("1 / 15", Counter);
			Assert.Equal(Ants.play.arrow0.transform.localPosition, Ants.queen.transform.localPosition);

			int[] shortcut = Straight();
			// Junction 3 sent to 14 skips ants, so the run ends with too few and no achievement.
			shortcut[3] = 14;
			PointArrows(shortcut);
			Tap(Ants.solve.transform, 9f);
			Assert.Equal("Cream_NotEnough", Ants.cream.currentSequence.name);
			Assert.Equal(0, PlayerPrefs.GetInt("ACH2_04"));

			// Reset while the queen runs sends every ant home, and the next run starts from the hill.
			EngineHost.RunSeconds(2f);
			PointArrows(Straight());
			Tap(Ants.solve.transform, 5.2f);
			Tap(Ants.reset.transform, 3f);
			Assert.Equal(Ants.play.arrow1.transform.localPosition, Ants.play.ant1.transform.localPosition);
			Assert.Equal(Ants.play.arrow2.transform.localPosition, Ants.play.ant2.transform.localPosition);
			Tap(Ants.solve.transform, 0.7f);
			Assert.True(Vector3.Distance(Ants.play.arrow0.transform.localPosition, Ants.queen.transform.localPosition) < 30f);

			// Quit while the queen runs is a failure: she does not go on to win.
			Tap(Ants.quit.transform, 1f);
			Assert.Equal("Main Camera", Camera.main.name);
			Assert.Equal("FailPuzzle2", stage.cream.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			EngineHost.RunSeconds(25f);
			Assert.Equal(0, PlayerPrefs.GetInt("ACH2_04"));

			OpenAntsPuzzle();
			Tap(Ants.skip.transform, 1f);
			Assert.Equal(0, PlayerPrefs.GetInt("ACH2_04"));
			EngineHost.RunSeconds(1f);
			Assert.Equal("Main Camera", Camera.main.name);
		}
	
		static float X(GameObject go) { return go.transform.position.x; }
		/// <summary>
		/// Worms are numbered from 1; a worm counts as visible only when it is drawn and has
		/// surfaced.
		/// </summary>
		bool Visible(int worm) { return stage.worms[worm - 1].renderer.enabled && stage.worms[worm - 1].GetComponent<WormIndividual>()._hasAppeared; }


		/// <summary>The opening: Chicky out of the house, Cream squeezed out with four taps and the kick.</summary>
		void FreeCream()
		{
			// The house is offered after 7 s. Three taps crack it, and the fourth frees Cream, who
			// becomes the Player; the Chicky button hands control back to Chicky.
			EngineHost.RunSeconds(7f);
			Assert.True(StageScene.Shown(stage.house));
			for (int i = 0; i < 3; i++) Tap(stage.house, 1f);
			Assert.False(GameObject.Find("CreamSubstitute").renderer.enabled);
			Assert.True(GameObject.Find("HouseCrack").renderer.enabled);
			Tap(stage.house, 4f);
			Assert.Equal("Player", stage.cream.tag);
			Assert.True(stage.cream.renderer.enabled);
			Assert.False(StageScene.Shown(stage.house));
			Assert.True(Visible(2));
			Tap(stage.chickyButton.transform, 1.2f);
			Assert.Equal("Player", stage.chicky.tag);
		}

		[Fact]
		public void TheWormsSurfaceInTurnAndFiveRoundsOfTheChaseEarnSneakyBait()
		{
			FreeCream();
			WalkTo(0);
			Assert.False(Visible(2));
			Assert.True(Visible(3));
			WalkTo(150);
			EngineHost.RunSeconds(1.5f);
			Assert.Equal("CatchWorm", stage.cream.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			Assert.True(Visible(1));
			Assert.True(stage.rock.condition && stage.callChicks.condition);
			// ACH2_01 stays unearned through the first four rounds; the fifth surfacing of worm 2,
			// plus 0.5 s, earns it.
			for (int round = 1; round <= 5; round++)
			{
				Assert.Equal(0, PlayerPrefs.GetInt("ACH2_01"));
				WalkTo(-200);
				Assert.True(Visible(2));
				if (round == 5) break;
				WalkTo(0);
				WalkTo(150);
				Assert.True(Visible(1));
			}
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH2_01"));

			// A worm gone is no longer asked to surface.
			Object.Destroy(stage.worms[2]);
			EngineHost.Frame();
			EventWorm.Instance.NotifyAllWorms(2);
		}
	
		/// <summary>
		/// Taps a character button and waits for the switch of control to finish.
		/// </summary>
		void Switch(GameObject button)
		{
			Tap(button.transform, 1.2f);
		}

		[Fact]
		public void Scene4PlayedThroughEndsWithBothSistersOverThePuddle()
		{
			FreeCream();
			WalkTo(0);
			WalkTo(150);
			EngineHost.RunSeconds(1.5f);
			Assert.True(Visible(1));

			WalkTo(0);
			Tap(stage.rock, 4f);
			// The rock tap leaves Chicky at about -48.2, checked to one decimal place.
			Assert.Equal(-48.2f, X(stage.chicky), 1);
			Assert.True(stage.wormEvent._side1);
			Assert.True(GameObject.Find("Rock").renderer.enabled);
			WalkTo(-200);
			Assert.True(Visible(2));

			WalkTo(200);
			Tap(stage.callChicks, 5.5f);
			Assert.True(stage.wormEvent._side3);
			WalkTo(0);
			Assert.True(Visible(4));
			Assert.True(stage.eatWorm.condition);

			Switch(stage.creamButton);
			Tap(stage.eatWorm, 8f);
			// The eaten worm fades to alpha 0, and Cream is freed from her special movement and
			// looks at the active character again.
			Assert.Equal(0f, stage.worms[3].GetComponent<tk2dSprite>().color.a, 2);
			Assert.False(stage.cream.GetComponent<Movement>()._specialTrigger);
			Assert.True(stage.cream.GetComponent<LookAtActiveChar>().enabled);
			// Cream alone at the fence gets control straight back.
			WalkTo(470);
			Tap(stage.fence, 1f);
			// The point hits the WalkArea, not the blocker, so input is free again.
			Assert.Equal("WalkArea", StageScene.Hit(new Vector2(0, -150)).name);

			Switch(stage.chickyButton);
			WalkTo(330);
			// Chicky alone at the fence only shows Cream's emoticon, and no push starts.
			Tap(stage.fence, 2f);
			Assert.Equal("E_Cream", stage.chicky.transform.Find("EmoticonBubble/Emoticon").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			Assert.False(stage.scene._pushFenceTrigger);

			Switch(stage.creamButton);
			WalkTo(300);
			// With Cream chosen, the fence starts the push and both sisters stand at 375. Three
			// more pushes and 5 s remove the fence post and show the nest.
			Tap(stage.fence, 4f);
			Assert.True(stage.scene._pushFenceTrigger);
			Assert.Equal(375f, X(stage.chicky), 1);
			Assert.Equal(375f, X(stage.cream), 1);
			for (int push = 0; push < 3; push++) Tap(stage.fence, 1.5f);
			EngineHost.RunSeconds(5f);
			Assert.False(stage.fencePost.renderer.enabled);
			Assert.True(stage.cream.transform.Find("StoryBubble").localScale.x < 0.01f);
			Assert.True(GameObject.Find("AntsNest").renderer.enabled);
			Assert.True(stage.exit.condition && stage.ants.condition && !stage.fence.condition);
			Assert.Equal(2, stage.cream.GetComponent<Movement>()._specialTriggerCode);

			Assert.Equal("Player", stage.chicky.tag);
			Tap(stage.ants, 8f);
			Assert.Equal("PuzzleCamera", Camera.main.name);
			// After a failed run the nest is Cream's: Chicky, played beside her, is not offered it.
			Tap(Ants.quit.transform, 6f);
			Assert.Equal("Main Camera", Camera.main.name);
			// Cream ends the failed run somewhere between 195 and 545, and the nest is not offered
			// while Chicky is chosen.
			Assert.InRange(X(stage.cream), 195f, 545f);
			Assert.False(StageScene.Shown(stage.ants));
			Switch(stage.creamButton);
			Tap(stage.ants, 6f);
			Assert.Equal("PuzzleCamera", Camera.main.name);
			PointArrows(Straight());
			// A full straight run takes up to 30 s before ACH2_04 is checked.
			Tap(Ants.solve.transform, 30f);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH2_04"));
			EngineHost.RunSeconds(6f);
			Assert.Equal("Main Camera", Camera.main.name);
			Assert.Equal("Player", stage.cream.tag);
			// Cream led the push; Chicky walks when chosen afterwards.
			Switch(stage.chickyButton);
			WalkTo(285);
			Assert.Equal(285f, X(stage.chicky), 1);
			Switch(stage.creamButton);

			// The first exit tap, with Cream in place, plays the walk-on-water sound but stays in
			// Scene4. After she walks to 295, the second tap earns ACH2_02, unlocks Chapter3 and
			// loads MainMenu.
			Tap(stage.exit, 2f);
			Assert.Contains("S4_CreamWalkOnWater", AudioController.Played);
			Assert.Equal("Scene4", Application.loadedLevelName);
			WalkTo(295);
			Tap(stage.exit, 2f);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH2_02"));
			Assert.Equal("Unlocked", PlayerPrefs.GetString("Chapter3"));
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}
}
