/*
 * Tests the loop every stage shares. Covered are walking by pressing the walk area, switching
 * characters with their buttons, a bare stage still setting up, returning to the menu's chapter
 * selection, and an emoticon bubble. The constructor loads Scene4, runs a frame and calls
 * RequestReinstate(true), so input is open when each test starts. Walks are checked through x
 * positions, animation clips and the camera's x; character switches through tags and button
 * sprites.
 */
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The loop every stage shares, on a stage with both characters whose scene script is
	/// InteractionBase itself. The stage's intro is left out; control is handed over as the scene
	/// scripts hand it, through RequestReinstate.
	/// </summary>
	public class StageTests : World
	{
		readonly TeamStage stage;
		/// <summary>
		/// Shortcuts to the stage's objects for the tests below.
		/// </summary>
		GameObject chicky { get { return stage.chicky; } }
		GameObject cream { get { return stage.cream; } }
		GameObject chickyButton { get { return stage.chickyButton; } }
		GameObject creamButton { get { return stage.creamButton; } }
		InteractionBase interaction { get { return stage.interaction; } }

		public StageTests()
		{
			StageScene.Boot();
			stage = TeamStage.Register<InteractionBase>("Scene4");
			EngineHost.LoadLevel("Scene4");
			EngineHost.Frame();
			interaction.RequestReinstate(true);
		}

		float X(GameObject go) { return go.transform.position.x; }
		string Clip(GameObject go) { return go.GetComponent<tk2dSpriteAnimator>().CurrentClip.name; }
		/// <summary>
		/// A press and release at floor height, one frame each, sends the active character toward
		/// x.
		/// </summary>
		void Press(float x) { EngineHost.Press(new Vector2(x, -150)); EngineHost.Frame(); EngineHost.Release(); EngineHost.Frame(); }

		[Fact]
		public void PressingTheWalkAreaWalksTheActiveCharacterWithinTheFloorAndTheCameraFollows()
		{
			Press(50);
			EngineHost.RunSeconds(1f);
			// After one second Chicky is partway, between -40 and 0; after three it is idle at 50,
			// Cream is still at 100 and the camera has followed to 50.
			Assert.InRange(X(chicky), -40f, 0f);
			Assert.Equal("Walk", Clip(chicky));
			Assert.True(chicky.GetComponent<Movement>().IsWalking());
			EngineHost.RunSeconds(2f);
			Assert.Equal(50f, X(chicky));
			Assert.Equal("Idle", Clip(chicky));
			Assert.Equal(100f, X(cream));
			Assert.Equal(50f, stage.camera.transform.position.x, 1);

			// A target past the floor's end stops Chicky at 450 and the camera at 300.
			Press(1000);
			EngineHost.RunSeconds(7f);
			Assert.Equal(450f, X(chicky));
			Assert.Equal(300f, stage.camera.transform.position.x);

			// With all input blocked, a press leaves Chicky where it is.
			new InputBlocker().BlockAllInput();
			Press(0);
			EngineHost.RunSeconds(1f);
			Assert.Equal(450f, X(chicky));
		}

		[Fact]
		public void TheOtherCharactersButtonSwitchesWhoPlaysAndWhatFollowsIt()
		{
			Assert.Equal("Character_butter_on", MenuScene.SpriteOf(chickyButton));
			// Tapping Cream's button makes Cream the Player, swaps both button sprites and plays
			// StandUp.
			EngineHost.Tap(StageScene.At(creamButton.transform));
			Assert.Equal("Player", cream.tag);
			Assert.Equal("InactivePlayer", chicky.tag);
			Assert.Equal("Character_cream_on", MenuScene.SpriteOf(creamButton));
			Assert.Equal("Character_butter_off", MenuScene.SpriteOf(chickyButton));
			Assert.Equal("StandUp", Clip(cream));

			// A tap on Chicky's button straight after leaves Cream as the Player; after 1.1
			// seconds the camera is on Cream at 100.
			EngineHost.Tap(StageScene.At(chickyButton.transform));
			Assert.Equal("Player", cream.tag);
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(100f, stage.camera.transform.position.x, 1);

			// Only Cream walks; Chicky stays at -100 and the camera keeps within 2 of Cream.
			Press(-100);
			EngineHost.RunSeconds(0.5f);
			Assert.InRange(X(cream), 45f, 55f);
			Assert.Equal(-100f, X(chicky));
			Assert.InRange(stage.camera.transform.position.x - X(cream), -2f, 2f);

			// The stage's UI gone, a switch still goes through.
			Object.Destroy(Object.FindObjectOfType<UIHandler>());
			EngineHost.Frame();
			// Calling the switcher directly still switches once UIHandler is destroyed.
			CharacterSwitcher.Instance.InitiateSwitch();
			EngineHost.Frame();
			Assert.Equal("Player", chicky.tag);
		}

		/// <summary>A stage whose player has no story bubble and whose master has no scene script still sets up and walks.</summary>
		[Fact]
		public void AStageWithoutStoryBubbleOrSceneScriptStillSetsUpAndWalks()
		{
			// Scene2 gets a camera, a Chicky whose StoryBubble is removed, a walk area and a
			// MasterScript with no scene script beside it.
			EngineHost.RegisterScene("Scene2", () => {
				var s = new TeamStage();
				s.Camera(0, 0);
				Object.DestroyImmediate(TeamStage.Character("Chicky", "Player", 0, -150, 75, new string[0], "Idle/4//loop", "Walk/4//loop").transform.Find("StoryBubble").gameObject);
				s.WalkArea(-150);
				new GameObject("StageMaster") { tag = "StageMaster" }.AddComponent<MasterScript>();
			});
			EngineHost.LoadLevel("Scene2");
			EngineHost.Frame();
			WalkTo(60);
			Assert.Equal(60f, GameObject.FindGameObjectWithTag("Player").transform.position.x);
		}

		/// <summary>Back from chapter 2 the menu moves on to chapter 3; back from the last chapter it stays there.</summary>
		[Theory]
		[InlineData("Scene4", -1000f, -2000f)]
		[InlineData("Scene8", -4000f, -4000f)]
		public void BackToTheMenuFromAStageOpensChapterSelectionAtTheNextChapter(string level, float atChapter, float atNext)
		{
			// Scene4 is already loaded by the constructor; any other level is registered and
			// loaded here.
			if (level != "Scene4")
			{
				TeamStage.Register<InteractionBase>(level);
				EngineHost.LoadLevel(level);
				EngineHost.Frame();
			}
			// Two frames let MainMenu load and its bridge open chapter selection on the chapter
			// just left; 0.2 seconds later the camera is at height 2000.
			Object.FindObjectOfType<InteractionBase>().LoadLevel("MainMenu");
			EngineHost.Frame();
			EngineHost.Frame();
			var bridge = Object.FindObjectOfType<NavigationBridge>();
			Assert.True(bridge.IsAtChapterSelection);
			Assert.Equal(atChapter, bridge.chapterParent.transform.position.x);
			EngineHost.RunSeconds(0.2f);
			Assert.Equal(2000f, Camera.main.transform.position.y);

			// Two seconds in, the row has moved 1000 further, from -1000 to -2000, unless it is
			// already at the last chapter at -4000.
			EngineHost.RunSeconds(1.8f);
			Assert.Equal(atNext, bridge.chapterParent.transform.position.x);
			Assert.Equal(1f, bridge.chapterLeft.transform.localScale.x);
			// The right arrow is hidden only at -4000.
			Assert.Equal(atNext > -4000f ? 1f : 0f, bridge.chapterRight.transform.localScale.x);
			Assert.Empty(Object.FindObjectsOfType<ChapterTransitionAtMenu>());
		}

		[Fact]
		public void AnEmoticonBubbleShowsPlaysHidesAndGivesInputBack()
		{
			// Switch to Cream and let the switch finish, then arm special trigger 1 so the next
			// press shows the bubble.
			EngineHost.Tap(StageScene.At(creamButton.transform));
			EngineHost.RunSeconds(1.1f);
			cream.GetComponent<Movement>().EnableSpecialTrigger(1);
			Transform bubble = cream.transform.Find("EmoticonBubble");

			Press(0);
			// Straight after the press the blocker covers the walk floor and Cream's button
			// collider is off; after 0.8 seconds the bubble plays E_NeedWorm at full size and
			// Cream has not moved.
			Assert.Equal("InputBlocker", StageScene.Hit(new Vector2(0, -150)).name);
			Assert.False(creamButton.GetComponent<BoxCollider2D>().enabled);
			EngineHost.RunSeconds(0.8f);
			Assert.Equal(1f, bubble.localScale.x);
			Assert.True(bubble.GetComponentInChildren<tk2dSpriteAnimator>().IsPlaying("E_NeedWorm"));
			Assert.Equal(100f, X(cream));

			// After 1.5 more seconds the bubble is gone, the walk area and the button take input
			// again, and S4_CreamNeedsWorm has played.
			EngineHost.RunSeconds(1.5f);
			Assert.Equal(0f, bubble.localScale.x);
			Assert.Same(stage.walkArea, StageScene.Hit(new Vector2(0, -150)));
			Assert.True(creamButton.GetComponent<BoxCollider2D>().enabled);
			Assert.Contains("S4_CreamNeedsWorm", AudioController.Played);
		}
	}
}
