/*
 * Exercises the main menu built by MenuScene.Register. The constructor registers the levels that
 * chapters can start as empty levels, so a chapter tap can be checked by the loaded level's name.
 * Taps go through MenuScene.At, sprites are read with SpriteOf, and Hit reports which object would
 * take a tap at a point, which shows when a blocker or shade is covering buttons. NavigationBridge
 * holds the view state: title or chapter selection, chapter position and the panel locks.
 */
using System.Linq;
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenuTests : World
	{
		readonly MenuScene menu;

		public MenuTests()
		{
			menu = MenuScene.Register();
			foreach (string level in new[] { "OpeningStory", "Scene2", "Scene3", "Scene4", "Scene6", "Scene7" }) EmptyScene(level);
		}

		float CameraY { get { return menu.camera.transform.position.y; } }
		float ChaptersX { get { return menu.chapterParent.transform.position.x; } }

		[Fact]
		public void StartBackArrowsAndSwipesMoveBetweenTitleAndChapters()
		{
			menu.Open();
			EngineHost.Tap(MenuScene.At(menu.start));
			// While the start transition runs, an input blocker covers the music button, so the
			// tap on it is absorbed and the sprite stays On.
			Assert.Equal("InputBlocker", MenuScene.Hit(menu.music).name);
			EngineHost.Tap(MenuScene.At(menu.music));
			Assert.Equal("BgmBtn_On", MenuScene.SpriteOf(menu.music));
			EngineHost.RunSeconds(1.1f);
			// Chapter selection sits at camera y 2000 and the title at 150.
			Assert.Equal(2000f, CameraY);
			Assert.True(menu.bridge.IsAtChapterSelection);
			Assert.Same(menu.chapterRight, MenuScene.Hit(menu.chapterRight));
			// At chapter 1 the left arrow is hidden by a scale of 0 and has its collider off.
			Assert.Equal(0f, menu.chapterLeft.transform.localScale.x);
			Assert.False(menu.chapterLeft.GetComponent<BoxCollider2D>().enabled);
			// The hidden left arrow at chapter 1 turns nothing and leaves the menu free; the
			// icons asked for at chapter 1 show.
			menu.bridge.Execute(menu.chapterLeft);
			Assert.Same(menu.chapterRight, MenuScene.Hit(menu.chapterRight));
			menu.bridge.RequestDisplayChapterAchievement();
			EngineHost.RunSeconds(2.5f);
			Transform icon = menu.chapterParent.transform.Find("Achievements1").GetChild(0);
			Assert.Equal(1f, icon.localScale.x);
			Assert.True(icon.GetComponent<BoxCollider2D>().enabled);

			menu.TapAndWait(menu.chapterRight, 0.5f);
			// Each step right moves the chapter strip 1000 to the left: 0, −1000, … −4000 for the
			// fifth chapter, where the right arrow hides in turn.
			Assert.Equal(-1000f, ChaptersX);
			Assert.Equal(1f, menu.chapterLeft.transform.localScale.x);
			for (int i = 0; i < 3; i++) menu.TapAndWait(menu.chapterRight, 0.5f);
			Assert.Equal(-4000f, ChaptersX);
			Assert.Equal(0f, menu.chapterRight.transform.localScale.x);
			Assert.False(menu.chapterRight.GetComponent<BoxCollider2D>().enabled);

			// A swipe to the right goes back one chapter and a swipe to the left goes forward one,
			// moving by the same 1000.
			EngineHost.Swipe(new Vector2(-300, 2100), new Vector2(100, 2100));
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(-3000f, ChaptersX);
			Assert.Equal(1f, menu.chapterRight.transform.localScale.x);
			EngineHost.Swipe(new Vector2(100, 2100), new Vector2(-300, 2100));
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(-4000f, ChaptersX);

			menu.TapAndWait(menu.back);
			Assert.Equal(150f, CameraY);
			Assert.False(menu.bridge.IsAtChapterSelection);
			// Vertical swipes switch views as well: a downward swipe on the title opens chapter
			// selection, and an upward swipe returns to the title.
			EngineHost.Swipe(new Vector2(100, 400), new Vector2(100, 0));
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(2000f, CameraY);
			EngineHost.Swipe(new Vector2(100, 1800), new Vector2(100, 2200));
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(150f, CameraY);
			Assert.Contains("MenuSlide", AudioController.Played);

			// A finger held on a button seen through a camera's click detector acts on it once.
			menu.camera.gameObject.AddComponent<CameraClickDetector>();
			EngineHost.Frame();
			// Holding a finger on the button for five frames with a click detector on the camera
			// plays OnTap only once.
			int taps = AudioController.Played.Count(n => n == "OnTap");
			EngineHost.Press(MenuScene.At(menu.music));
			EngineHost.RunFrames(5);
			Assert.Equal(taps + 1, AudioController.Played.Count(n => n == "OnTap"));
			EngineHost.Release();
		}

		[Fact]
		public void CreditsAndAchievementPanelsOpenAndCloseWithTheShade()
		{
			menu.Open();
			tk2dSprite shade = menu.shader.GetComponent<tk2dSprite>();
			Assert.Equal(0f, shade.color.a);
			Assert.False(menu.shader.GetComponent<BoxCollider2D>().enabled);

			menu.TapAndWait(menu.credits, 0.6f);
			Assert.Equal(150f, menu.creditsParent.transform.position.y);
			// An open panel fades the shade in to 0.7; the shade then takes taps aimed at Start
			// and blocks the swipe that would switch views.
			Assert.Equal(0.7f, shade.color.a, 3);
			Assert.Same(menu.shader, MenuScene.Hit(menu.start));
			EngineHost.Swipe(new Vector2(100, 400), new Vector2(100, 0));
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(150f, CameraY);

			menu.TapAndWait(menu.creditsClose, 0.6f);
			Assert.Equal(-650f, menu.creditsParent.transform.position.y);
			Assert.Equal(0f, shade.color.a);
			Assert.Same(menu.start, MenuScene.Hit(menu.start));

			menu.TapAndWait(menu.achievement, 0.6f);
			Assert.Equal(150f, menu.achievementParent.transform.position.y);
			// While the achievement panel is open, chapters cannot be selected; closing it
			// restores both chapter selection and view switching.
			Assert.False(menu.bridge.IsAllowedToSelectChapters());
			menu.TapAndWait(menu.achievementClose, 0.6f);
			Assert.Equal(-650f, menu.achievementParent.transform.position.y);
			Assert.True(menu.bridge.IsAllowedToSelectChapters());
			Assert.True(menu.bridge.IsAllowedToSwitchViews());
		}

		[Fact]
		public void UnlockedChaptersStartTheirSceneAndLockedOnesRefuse()
		{
			PlayerPrefs.SetString("Chapter2", "Unlocked");
			menu.Open();
			Assert.Equal("Menu_Photo_Chapter_1", MenuScene.SpriteOf(menu.chapters[0]));
			Assert.Equal("Menu_Photo_Chapter_2", MenuScene.SpriteOf(menu.chapters[1]));
			Assert.Equal("Menu_Photo_Chapter_3_Locked", MenuScene.SpriteOf(menu.chapters[2]));
			menu.TapAndWait(menu.start);
			menu.TapAndWait(menu.chapterRight, 0.5f);
			menu.TapAndWait(menu.chapterRight, 0.5f);

			int sounds = AudioController.Played.Count;
			// A locked chapter only plays OnTap: the level stays MainMenu and no rating prompt is
			// set.
			menu.TapAndWait(menu.chapters[2], 0.2f);
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Equal(new[] { "OnTap" }, AudioController.Played.Skip(sounds));
			Assert.False(MenuScene.Settings.GetRatingPrompt());

			menu.TapAndWait(menu.chapterLeft, 0.5f);
			// chapters[1] starts Scene4 and sets the rating prompt.
			menu.TapAndWait(menu.chapters[1], 0.2f);
			Assert.Equal("Scene4", Application.loadedLevelName);
			Assert.True(MenuScene.Settings.GetRatingPrompt());

			menu.Open();
			menu.TapAndWait(menu.start);
			menu.TapAndWait(menu.chapters[0], 0.2f);
			Assert.Equal("OpeningStory", Application.loadedLevelName);
		}

		[Theory]
		[InlineData("Scene3", 0, "Scene3")]
		[InlineData("Scene6", 0, "OpeningStory")]
		[InlineData("Scene7", 3, "Scene7")]
		public void ACrashPointResumesItsChapterOnce(string crashedAt, int chapter, string loads)
		{
			PlayerPrefs.SetString("Chapter4", "Unlocked");
			menu.Open();
			menu.TapAndWait(menu.start);
			for (int i = 0; i < chapter; i++) menu.TapAndWait(menu.chapterRight, 0.5f);
			PlayerPrefs.SetString(Settings.CRASH_INFO, crashedAt);
			menu.TapAndWait(menu.chapters[chapter], 0.2f);
			Assert.Equal(loads, Application.loadedLevelName);
			Assert.Equal(loads, PlayerPrefs.GetString(Settings.CRASH_INFO));

			EngineHost.Quit();
			Assert.False(PlayerPrefs.HasKey(Settings.CRASH_INFO));
		}

		[Fact]
		public void AudioTogglesFadeSaveAndHoldAtTheNextLaunch()
		{
			menu.Open();
			Assert.Equal("SM_Background", AudioController.CurrentMusic);
			Assert.Equal(0.8f, AudioController.GetCategoryVolume("BGM"));
			menu.TapAndWait(menu.music, 0.5f);
			Assert.Equal("BgmBtn_Off", MenuScene.SpriteOf(menu.music));
			Assert.Equal("Off", PlayerPrefs.GetString("BGM"));
			// After 0.5 s the music is still fading, somewhere between 0.3 and 0.5, on its way
			// down from 0.8.
			Assert.InRange(AudioController.GetCategoryVolume("BGM"), 0.3f, 0.5f);
			menu.TapAndWait(menu.sfx);
			Assert.Equal(0f, AudioController.GetCategoryVolume("BGM"));
			Assert.Equal(0f, AudioController.GetCategoryVolume("AllSFX"));
			Assert.Equal("SndBtn_Off", MenuScene.SpriteOf(menu.sfx));
			Assert.Equal("Off", PlayerPrefs.GetString("SFX"));

			// Reset followed by a new menu stands for the next launch; the saved "Off" values keep
			// both volumes at 0.
			EngineHost.Reset();
			MenuScene.Register().Open();
			Assert.Equal(0f, AudioController.GetCategoryVolume("BGM"));
			Assert.Equal(0f, AudioController.GetCategoryVolume("AllSFX"));
			GameObject music = Object.FindObjectOfType<NavigationBridge>()._music;
			Assert.Equal("BgmBtn_Off", MenuScene.SpriteOf(music));
			EngineHost.Tap(MenuScene.At(music));
			EngineHost.RunSeconds(1.1f);
			Assert.Equal("BgmBtn_On", MenuScene.SpriteOf(music));
			// Turning music back on restores BGM to 0.8 after 1.1 s.
			Assert.Equal(0.8f, AudioController.GetCategoryVolume("BGM"));
		}

		[Fact]
		public void TheSettingsObjectIsMadeOnceKeptAcrossLoadsAndReappliesAudio()
		{
			menu.Open();
			GameObject settings = GameObject.FindGameObjectWithTag("Settings");
			Assert.NotNull(settings.GetComponent<Settings>());
			Assert.NotNull(settings.GetComponent<AchievementManager>());
			Assert.NotNull(settings.GetComponent<AchievementSystem>());
			Assert.NotNull(settings.GetComponent<GooglePlayServicesManager>());
			Assert.Equal(60, Application.targetFrameRate);
			GameObject dev = GameObject.Find("DevMode(Clone)");
			Assert.False(dev.GetComponent<BoxCollider2D>().enabled);

			AudioController.SetCategoryVolume("BGM", 0.3f);
			EngineHost.LoadLevel("Scene2");
			// Loading a level puts BGM back at 0.8 after it was set to 0.3 by hand.
			Assert.Equal(0.8f, AudioController.GetCategoryVolume("BGM"));
			menu.Open();
			// Reopening the menu keeps the one Settings object instead of adding another.
			Assert.Same(settings, Assert.Single(GameObject.FindGameObjectsWithTag("Settings")));
			Assert.Single(Object.FindObjectsOfType<Settings>());
		}
	}
}
