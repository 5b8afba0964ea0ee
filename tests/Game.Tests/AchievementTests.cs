/*
 * Drives the achievement system through simulated frames and checks the pop-ups, what is saved to
 * PlayerPrefs, the menu icons and the rewards earned from scene objects. Every test first builds
 * its world with Launch, which opens the menu registered in the constructor. The static helpers
 * read that state back: the settings reached through MenuScene, the pop-up found by name in the
 * scene, and the colour of a sprite. FeatherScene registers a builder for a scene named Scene5,
 * loads it and hands back the feathers and posters that the builder created, so the feather and
 * poster tests can tap or play them.
 */
using System.Collections.Generic;
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AchievementTests : World
	{
		MenuScene menu;

		/// <summary>
		/// xUnit builds a new instance for every test, so this registration runs again before each
		/// one.
		/// </summary>
		public AchievementTests()
		{
			Art.Register();
			menu = MenuScene.Register();
		}

		/// <summary>
		/// Earned flags are read at launch, so a test that presets PlayerPrefs must do so before
		/// calling this.
		/// </summary>
		void Launch()
		{
			menu.Open();
		}

		static Settings Settings { get { return MenuScene.Settings; } }
		/// <summary>
		/// Found by the name of its clone, so this is null whenever no pop-up exists; PopupText
		/// would then throw, which is why it is only read while a pop-up is expected.
		/// </summary>
		static GameObject Popup { get { return GameObject.Find("Achievement_SmallerFont(Clone)"); } }
		static string PopupText { get { return Popup.transform.Find("Text").GetComponent<tk2dTextMesh>().text; } }
		/// <summary>
		/// Only red and alpha are compared; a dimmed icon fails on alpha, which the tests expect to
		/// be 0.3921.
		/// </summary>
		static bool White(tk2dSprite s) { return s.color.r == 1f && s.color.a == 1f; }

		[Fact]
		public void RewardedCodesShowOnePopupAtATimeAndAreSaved()
		{
			Launch();
			var achieved = new List<string>();
			AchievementManager.Instance.OnAchievementAchieved += model => achieved.Add(model.achievementName);
			// The unknown code and the repeated ACH_01 must not add pop-ups or events: only two
			// names ever reach the achieved list.
			Settings.RewardAchievement("ACH_01");
			Settings.RewardAchievement("NO_SUCH_CODE");
			Settings.RewardAchievement("ACH_01");
			Settings.RewardAchievement("ACH2_03");
			EngineHost.RunSeconds(0.3f);
			Assert.Equal("Burn Out", PopupText);
			Assert.Equal("Achievement_Icons_6", Popup.transform.Find("Icon").GetComponent<tk2dSprite>().CurrentSprite.name);
			Assert.Equal(1f, Popup.transform.localScale.x);
			Assert.Same(Camera.main.transform, Popup.transform.parent);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH_01"));
			Assert.True(Settings.HasRewarded("ACH_01"));
			Assert.Equal(new[] { "ACH_01" }, achieved);

			// The timing shows each pop-up lasting between 3.3 and 3.7 s. Burn Out is still
			// showing at 3.3 s, Apple Shake is showing at 3.7 s, and at 7.2 s nothing is left.
			EngineHost.RunSeconds(3f);
			Assert.Equal("Burn Out", PopupText);
			EngineHost.RunSeconds(0.4f);
			Assert.Equal("Apple Shake", PopupText);
			Assert.Equal(new[] { "ACH_01", "ACH2_03" }, achieved);
			EngineHost.RunSeconds(3.5f);
			Assert.Null(Popup);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH2_03"));

			// A level loaded under a pop-up takes it away; the queued code shows in the new level.
			Settings.RewardAchievement("ACH2_01");
			Settings.RewardAchievement("ACH2_02");
			EngineHost.RunSeconds(0.3f);
			// Reopening the menu replaces the level under the ACH2_01 pop-up; ACH2_02, still
			// queued, must already be saved and shown in the new level.
			menu.Open();
			Assert.Equal(1, PlayerPrefs.GetInt("ACH2_02"));
			Assert.NotNull(Popup);
		}

		[Fact]
		public void EarnedFlagsComeBackAtTheNextLaunchAndTheMenuIconsRepaint()
		{
			PlayerPrefs.SetInt("ACH_01", 1);
			Launch();
			Assert.True(AchievementManager.Instance.GetAchievementModel("ACH_01").isAchieved);
			Assert.True(White(menu.icons["ACH_01"]));
			Assert.False(White(menu.icons["ACH_02"]));
			Assert.Equal(0.3921f, menu.icons["ACH_02"].color.a);

			PlayerPrefs.SetInt("ACH_02", 1);
			// UpdateAchievements rereads PlayerPrefs and repaints the icons without a relaunch;
			// after RewardAchievement a single frame is enough.
			AchievementManager.Instance.UpdateAchievements();
			Assert.True(White(menu.icons["ACH_02"]));
			Settings.RewardAchievement("ACH_03");
			EngineHost.Frame();
			Assert.True(White(menu.icons["ACH_03"]));
		}

		[Fact]
		public void EarningEveryOtherAchievementAwardsACH0_01FourSecondsLater()
		{
			Launch();
			// Marks every code except ACH0_01 and ACH5_01 as earned. ACH5_01 is then earned as the
			// last remaining code, and ACH0_01 must appear between 3.9 and 4.1 s later.
			foreach (string code in AchievementManager.Instance.GetAchievements().Keys)
				if (code != "ACH0_01" && code != "ACH5_01") PlayerPrefs.SetInt(code, 1);
			AchievementManager.Instance.UpdateAchievements();
			Settings.RewardAchievement("ACH5_01");
			EngineHost.RunSeconds(3.9f);
			Assert.Equal(0, PlayerPrefs.GetInt("ACH0_01"));
			EngineHost.RunSeconds(0.2f);
			Assert.Equal("Chicky Agent", PopupText);
			Assert.Equal(1, PlayerPrefs.GetInt("ACH0_01"));
		}

		[Fact]
		public void PageButtonsSlideTheAchievementPanelAndDimTheOtherPages()
		{
			Launch();
			// Pages lie 600 units apart: page index 2 puts the panel at -1200 and index 1 at -600.
			// The chosen button turns white and the others dim to 0.3921.
			menu.TapAndWait(menu.achievement, 0.6f);
			menu.TapAndWait(menu.pageButtons[2], 0.4f);
			Assert.Equal(-1200f, menu.pages.transform.localPosition.x);
			Assert.True(White(menu.pageButtons[2].GetComponent<tk2dSprite>()));
			Assert.Equal(0.3921f, menu.pageButtons[0].GetComponent<tk2dSprite>().color.a);
			menu.TapAndWait(menu.pageButtons[1], 0.4f);
			Assert.Equal(-600f, menu.pages.transform.localPosition.x);
			Assert.Equal(0.3921f, menu.pageButtons[2].GetComponent<tk2dSprite>().color.a);
		}
	
		/// <summary>A stage corner with two feathers and three GAF posters.</summary>
		FeatherCollection[] FeatherScene(out GAFMovieClip[] posters)
		{
			// These arrays are filled only when Scene5 is loaded, so they are returned after
			// LoadLevel and one Frame, not after registration.
			var feathers = new FeatherCollection[2];
			var clips = new GAFMovieClip[3];
			EngineHost.RegisterScene("Scene5", () =>
			{
				var cam = new GameObject("Main Camera") { tag = "MainCamera" };
				cam.transform.position = new Vector3(0, 0, -10);
				// Camera at z -10 with orthographic size 384; the feathers sit at x -200 and 200
				// with 50-unit colliders so that taps hit them.
				cam.AddComponent<Camera>().orthographicSize = 384;
				for (int i = 0; i < 2; i++)
				{
					var feather = new GameObject("Feather" + i);
					feather.transform.position = new Vector3(-200 + 400 * i, 0, 0);
					feather.AddComponent<BoxCollider2D>().size = new Vector2(50, 50);
					Art.Animated(feather, "FeatherFly/5");
					feathers[i] = feather.AddComponent<FeatherCollection>();
				}
				var posterAchievement = new GameObject("Posters").AddComponent<PosterAchievement>();
				for (int i = 0; i < 3; i++) clips[i] = new GameObject("Poster" + i).AddComponent<GAFMovieClip>();
				posterAchievement.poster1 = clips[0];
				posterAchievement.poster2 = clips[1];
				posterAchievement.poster3 = clips[2];
			});
			Launch();
			EngineHost.LoadLevel("Scene5");
			EngineHost.Frame();
			posters = clips;
			return feathers;
		}

		[Fact]
		public void TappedFeathersAddUpAndThe40thRewardsACH0_04()
		{
			// Starting from 38 means the two feathers bring the count to 39 and then 40.
			PlayerPrefs.SetInt(FeatherCollection.FEATHER, 38);
			GAFMovieClip[] posters;
			FeatherCollection[] feathers = FeatherScene(out posters);
			GameObject first = feathers[0].gameObject;
			EngineHost.Tap(first.transform.position);
			Assert.Equal(39, PlayerPrefs.GetInt(FeatherCollection.FEATHER));
			// The second feather also shows 39, so the count is shared through the saved value.
			Assert.Equal(39, feathers[1].collection);
			Assert.False(first.GetComponent<BoxCollider2D>().enabled);
			Assert.True(first.GetComponent<tk2dSpriteAnimator>().IsPlaying("FeatherFly"));
			Assert.Contains("S_Feather", AudioController.Played);
			EngineHost.RunSeconds(0.6f);
			// Checked with == because only Unity's overloaded operator reports a destroyed object
			// as null.
			Assert.True(first == null);
			Assert.Null(Popup);

			EngineHost.Tap(feathers[1].transform.position);
			EngineHost.Frame();
			Assert.Equal(40, PlayerPrefs.GetInt(FeatherCollection.FEATHER));
			Assert.Equal(1, PlayerPrefs.GetInt("ACH0_04"));
		}

		[Fact]
		public void ThreeDistinctPostersPlayingRewardACH3_01()
		{
			GAFMovieClip[] posters;
			FeatherScene(out posters);
			// The repeated play of poster 0 counts once: two distinct posters do not reward
			// ACH3_01, and the third does.
			posters[0].play();
			posters[0].stop();
			posters[0].play();
			posters[1].play();
			EngineHost.Frame();
			Assert.False(Settings.HasRewarded("ACH3_01"));
			posters[2].play();
			EngineHost.Frame();
			Assert.True(Settings.HasRewarded("ACH3_01"));
		}
	}
}
