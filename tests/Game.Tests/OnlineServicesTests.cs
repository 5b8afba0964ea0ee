/*
 * Checks how the menu reports unlocks to Game Center and Google Play Games and what its service
 * buttons do. Each test sets a stored unlock or a sign-in outcome before opening the menu, then
 * reads what the service recorded. When sign-in is off or fails, nothing is sent and the button
 * first tries to sign in or connect again. Every test ends by hit-testing the music button to
 * check that input was handed back.
 */
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Game Center and Google Play Games: sign-in, reporting unlocks, the menu's buttons.</summary>
	public class OnlineServicesTests : World
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own registered menu.
		/// </summary>
		readonly MenuScene menu;

		public OnlineServicesTests()
		{
			Art.Register();
			menu = MenuScene.Register();
		}

		/// <summary>
		/// The singleton instance is the one the menu sends Google Play unlocks to, so the tests
		/// read its Unlocked list.
		/// </summary>
		static GooglePlayManager Play { get { return SA_Singleton<GooglePlayManager>.instance; } }
		/// <summary>
		/// True when a hit-test at the object lands on the InputBlocker, so a tap there would not
		/// reach the object.
		/// </summary>
		bool Blocked(GameObject at) { return MenuScene.Hit(at).name == "InputBlocker"; }

		[Fact]
		public void GameCenterSignsInReportsUnlocksAndShowsTheAchievements()
		{
			PlayerPrefs.SetInt("ACH2_03", 1);
			Social.SignInSucceeds = true;
			menu.Open();
			Assert.True(Social.localUser.authenticated);
			// Earned while signed out, it reaches Game Center once signed in.
			Assert.Equal(100.0, Social.Reported["ACH2_03"]);
			// An unlock rewarded after sign-in shows up in Reported after one frame.
			MenuScene.Settings.RewardAchievement("ACH_01");
			EngineHost.Frame();
			Assert.Equal(100.0, Social.Reported["ACH_01"]);

			// While signed in, the tap opens the achievements screen once and leaves the button on
			// its Over sprite.
			menu.TapAndWait(menu.gameCenter, 0.1f);
			Assert.Equal(1, Social.AchievementsUIShown);
			Assert.False(Blocked(menu.music));
			Assert.Equal("GameCenterBtn_Over", MenuScene.SpriteOf(menu.gameCenter));
		}

		[Fact]
		public void SignedOutOfGameCenterNothingIsReportedAndTheButtonSignsInFirst()
		{
			menu.Open();
			Assert.False(Social.localUser.authenticated);
			MenuScene.Settings.RewardAchievement("ACH_01");
			EngineHost.Frame();
			Assert.Empty(Social.Reported);

			Social.SignInSucceeds = true;
			// Sign-in happens on the tap itself, but the achievements screen only appears once 0.3
			// seconds have run.
			EngineHost.Tap(MenuScene.At(menu.gameCenter));
			Assert.True(Social.localUser.authenticated);
			Assert.Equal(0, Social.AchievementsUIShown);
			EngineHost.RunSeconds(0.3f);
			Assert.Equal(1, Social.AchievementsUIShown);
			Assert.False(Blocked(menu.music));
		}

		[Fact]
		public void GooglePlaySendsEarnedAndNewUnlocksOnceConnected()
		{
			PlayerPrefs.SetInt("ACH_01", 1);
			GooglePlayConnection.SignInSucceeds = true;
			menu.Open();
			// Unlocked holds Google Play achievement IDs rather than the stored keys, with the
			// stored unlock listed before the one rewarded later.
			Assert.Equal(new[] { "PLAY_GAMES_ACHIEVEMENT_ID_05" }, Play.Unlocked);
			MenuScene.Settings.RewardAchievement("ACH_02");
			EngineHost.Frame();
			Assert.Equal(new[] { "PLAY_GAMES_ACHIEVEMENT_ID_05", "PLAY_GAMES_ACHIEVEMENT_ID_06" }, Play.Unlocked);

			menu.TapAndWait(menu.googlePlay, 0.1f);
			Assert.Equal(1, Play.AchievementsUIShown);
			Assert.False(Blocked(menu.music));
		}

		[Fact]
		public void AFailedGooglePlayConnectionSendsNothingAndTheButtonConnectsFirst()
		{
			PlayerPrefs.SetInt("ACH_01", 1);
			menu.Open();
			// SignInSucceeds is not set, so opening the menu makes one failed attempt and the
			// button tap makes a second.
			Assert.Equal(1, GooglePlayConnection.ConnectAttempts);
			MenuScene.Settings.RewardAchievement("ACH_02");
			EngineHost.Frame();
			Assert.Empty(Play.Unlocked);

			menu.TapAndWait(menu.googlePlay, 0.1f);
			Assert.Equal(2, GooglePlayConnection.ConnectAttempts);
			Assert.Equal(0, Play.AchievementsUIShown);
			Assert.False(Blocked(menu.music));
		}
	}
}
