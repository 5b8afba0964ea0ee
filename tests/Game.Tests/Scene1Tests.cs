/*
 * Plays Scene1 through its hit buttons: the intro, knocking the hay, jumping down, the story
 * bubble, the hen, the door, the hay and the exit to Scene2. After a tap the egg walks to the
 * button and acts while input is blocked, then the buttons of its floor show again. The tests read
 * this through the InputBlocker hit-test and StageScene.Shown. The full play-through also checks
 * stored unlocks, the recorded play time, and that the persistent object survives the load of the
 * empty Scene2. The constructor runs no frame; PlayIntro's eight seconds run the scene.
 */
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class Scene1Tests : World
	{
		readonly Scene1Scene stage;

		public Scene1Tests()
		{
			StageScene.Boot();
			EmptyScene("Scene2");
			stage = Scene1Scene.Register();
			EngineHost.LoadLevel("Scene1");
		}

		float EggX { get { return stage.egg.transform.position.x; } }
		string EggClip { get { return stage.egg.GetComponent<tk2dSpriteAnimator>().CurrentClip.name; } }
		Transform Story { get { return stage.egg.transform.Find("StoryBubble"); } }
		/// <summary>
		/// True when a tap at p would hit the input blocker instead of the scene.
		/// </summary>
		bool Blocked(Vector2 p) { return StageScene.Hit(p).name == "InputBlocker"; }

		/// <summary>The intro: the door closes, the camera pans to the egg, the egg jumps; then input is free.</summary>
		void PlayIntro()
		{
			// Eight seconds cover the whole intro, after which the knock button is free of the
			// blocker.
			EngineHost.RunSeconds(8f);
			Assert.False(Blocked(StageScene.At(stage.knock)));
		}

		/// <summary>
		/// Taps the button's point and waits, so the walk and the action can finish.
		/// </summary>
		void Tap(HitButton button, float seconds)
		{
			EngineHost.Tap(StageScene.At(button));
			EngineHost.RunSeconds(seconds);
		}

		[Fact]
		public void WithoutThePersistentObjectTheIntroStillPlays()
		{
			// The intro has to run even when the persistent object is destroyed before it starts.
			Object.DestroyImmediate(Object.FindObjectOfType<PersistentScript>().gameObject);
			PlayIntro();
		}

		[Fact]
		public void TappingAButtonWalksThereRunsTheActionAndGivesInputBackWithTheFloorsButtons()
		{
			PlayIntro();
			// Right after the tap the blocker covers the jump button and the button is hidden,
			// while the egg plays KnockHay at -100.
			EngineHost.Tap(StageScene.At(stage.knock));
			Assert.True(Blocked(StageScene.At(stage.jump)));
			Assert.False(StageScene.Shown(stage.jump));
			Assert.Equal("KnockHay", EggClip);
			Assert.Equal(-100f, EggX);
			// 2.2 seconds are enough for one knock; the count is then 1 both in the scene and in
			// the persistent object.
			EngineHost.RunSeconds(2.2f);
			Assert.Equal(1, stage.scene._topHayClicked);
			Assert.True(StageScene.Shown(stage.jump) && StageScene.Shown(stage.knock));
			Assert.False(Blocked(StageScene.At(stage.jump)));
			Assert.Equal(1, Object.FindObjectOfType<PersistentScript>().TimesHayKnocked);

			EngineHost.Tap(StageScene.At(stage.jump));
			EngineHost.RunSeconds(0.5f);
			// Half a second in, the egg is walking between -100 and -40; three seconds in, it
			// stands at -40 on floor 2 at height -150 with that floor's buttons hidden.
			Assert.True(EggX > -100f && EggX < -40f);
			Assert.Equal("Walk", EggClip);
			EngineHost.RunSeconds(2.5f);
			Assert.Equal(-40f, EggX);
			Assert.Equal(2, stage.egg.GetComponent<Movement>().GetFloorLevel());
			Assert.Equal(-150f, stage.egg.transform.position.y);
			Assert.False(StageScene.Shown(stage.knock) || StageScene.Shown(stage.jump));

			// Three more seconds show the hen and door buttons, while the hay and exit buttons
			// stay hidden, so a tap on the left hay lands on the walk area.
			EngineHost.RunSeconds(3f);
			Assert.True(StageScene.Shown(stage.hen) && StageScene.Shown(stage.door));
			Assert.False(StageScene.Shown(stage.leftHay) || StageScene.Shown(stage.rightHay) || StageScene.Shown(stage.exit));
			Assert.Same(stage.walkArea, StageScene.Hit(StageScene.At(stage.leftHay)));
		}

		[Fact]
		public void TheStoryBubbleShowsPlaysHidesAndGivesInputBackAndATapOnTheWalkAreaSkipsIt()
		{
			PlayIntro();
			Tap(stage.jump, 2.6f);
			Assert.Equal(1f, Story.localScale.x);
			// The jump shows the story bubble at full scale playing SS1_EggJumpDown and blocks a
			// tap at (100, -50) until the bubble shrinks away about three seconds later.
			Assert.True(Story.GetComponentInChildren<tk2dSpriteAnimator>().IsPlaying("SS1_EggJumpDown"));
			Assert.True(Blocked(new Vector2(100, -50)));
			EngineHost.RunSeconds(3f);
			Assert.True(Story.localScale.x < 0.01f);
			Assert.False(Blocked(new Vector2(100, -50)));
			Assert.Equal(1, stage.egg.GetComponent<Movement>().GetFloorLevel());

			// A tap on the walk area while the bubble plays stops its animation; the bubble closes
			// and the egg then walks right of -40.
			Tap(stage.jump, 0.8f);
			Assert.True(Story.GetComponentInChildren<tk2dSpriteAnimator>().IsPlaying("SS1_EggJumpDown"));
			EngineHost.Tap(new Vector2(100, -50));
			EngineHost.RunSeconds(0.3f);
			Assert.False(Story.GetComponentInChildren<tk2dSpriteAnimator>().Playing);
			EngineHost.RunSeconds(1.5f);
			Assert.True(Story.localScale.x < 0.01f);
			Assert.True(EggX > -40f);

			// The walk began after the story gave control back, so it ends and the next button works.
			Assert.True(EngineHost.RunUntil(() => !stage.egg.GetComponent<Movement>().IsWalking(), 6f));
			Tap(stage.knock, 6f);
			Assert.Equal(1, stage.scene._topHayClicked);
			Assert.False(Blocked(StageScene.At(stage.jump)));
		}

		[Fact]
		public void Scene1PlayedThroughRewardsTheCrackFreeLandingAndTheHiddenChickens()
		{
			PlayIntro();
			// Two knocks use up the knock button and turn on the top hay's collider; then the top
			// hay, the bottom hay and the pail are tapped.
			Tap(stage.knock, 2.5f);
			Tap(stage.knock, 2.5f);
			Assert.Equal(2, stage.scene._topHayClicked);
			Assert.False(StageScene.Shown(stage.knock));
			Assert.True(stage.topHay.GetComponent<BoxCollider2D>().enabled);
			foreach (GameObject chicken in new[] { stage.topHay, stage.bottomHay, stage.pail }) EngineHost.Tap(StageScene.At(chicken.transform));

			Tap(stage.jump, 6f);
			// The landing leaves the egg's crack hidden.
			Assert.False(stage.egg.transform.Find("EggCrack").renderer.enabled);
			Tap(stage.hen, 1f);
			Assert.Equal("S1_HatchingHenAwake", GameObject.Find("HatchingHen").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
			Tap(stage.door, 8f);
			Assert.Equal(-250f, EggX);
			Assert.True(StageScene.Shown(stage.leftHay) && StageScene.Shown(stage.rightHay));
			Tap(stage.leftHay, 10f);
			Assert.Equal(100f, EggX);
			Assert.False(StageScene.Shown(stage.leftHay));
			Assert.True(StageScene.Shown(stage.exit));
			Tap(stage.exit, 12f);
			Assert.Equal("Scene2", Application.loadedLevelName);

			// Both rewards are stored as 1, and the recorded play time is between 30 and 60
			// seconds.
			Assert.Equal(1, PlayerPrefs.GetInt("ACH_03"));
			Assert.Equal(1, PlayerPrefs.GetInt("ACH_02"));
			Assert.InRange(PlayerPrefs.GetFloat("Playtime_Scene1"), 30f, 60f);
			Assert.NotNull(Object.FindObjectOfType<PersistentScript>());
		}
	}
}
