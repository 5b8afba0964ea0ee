/*
 * Tests the menu's rating prompt, its share intent and its follow-us choice; each pop-up is
 * answered with the scripted NextAnswer. The rating prompt appears only on coming back from a
 * played chapter, after 0.9 seconds and by 1.2 seconds. Its answer is stored under RATE_CHOICE,
 * and a stored Never keeps it away until the stored app version differs from the current one.
 * Scene4 is registered empty so that starting chapter 2 has a level to load.
 */
using System.Linq;
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RateAndShareTests : World
	{
		readonly MenuScene menu;

		public RateAndShareTests()
		{
			Art.Register();
			menu = MenuScene.Register();
			EmptyScene("Scene4");
		}

		/// <summary>Starts chapter 2, then comes back to the menu the way a stage leaves for it.</summary>
		void PlayAChapterAndComeBack()
		{
			// Unlocking chapter 2 lets the second chapter button start it; the 0.5 seconds after
			// the arrow tap let the chapter row scroll there.
			PlayerPrefs.SetString("Chapter2", "Unlocked");
			menu.Open();
			menu.TapAndWait(menu.start);
			menu.TapAndWait(menu.chapterRight, 0.5f);
			menu.TapAndWait(menu.chapters[1], 0.2f);
			Assert.Equal("Scene4", Application.loadedLevelName);
			MenuScene.Settings.gameObject.AddComponent<LoadScreenInitializer>().LoadLevel("MainMenu");
			EngineHost.Frame();
		}

		[Theory]
		[InlineData("Don't ask again", "Never", false)]
		[InlineData("Later", "Later", false)]
		[InlineData("Rate now", "Never", true)]
		public void BackFromAChapterTheMenuAsksForARating(string button, string stored, bool opensStore)
		{
			AndroidPopUpBase.NextAnswer = button;
			PlayAChapterAndComeBack();
			// No prompt yet at 0.9 seconds; by 1.2 seconds exactly one Rate Us pop-up has been
			// shown.
			EngineHost.RunSeconds(0.9f);
			Assert.Empty(AndroidPopUpBase.Shown);
			EngineHost.RunSeconds(0.3f);
			var popUp = Assert.IsType<AndroidRateUsPopUp>(Assert.Single(AndroidPopUpBase.Shown));
			Assert.Equal("Support Us", popUp.title);
			// Declining and rating now both store Never, Later stores Later, and only Rate now
			// opens the store page.
			Assert.Equal(stored, PlayerPrefs.GetString(RateScript.RATE_CHOICE));
			Assert.Equal(opensStore, EngineHost.OpenedUrls.Any(url => url.StartsWith("https://play.google.com/store/apps/details")));
		}

		[Fact]
		public void NoRatingPromptOnceNeverOrWithoutAChapterPlayedUntilTheAppVersionChanges()
		{
			// The stored version matches the current one, so the stored Never is kept.
			PlayerPrefs.SetString(Settings.CD_PPREFS_VER, Settings.CD_CURRENT_VER);
			PlayerPrefs.SetString(RateScript.RATE_CHOICE, RateScript.RATE_NEVER);
			PlayAChapterAndComeBack();
			EngineHost.RunSeconds(1.5f);
			Assert.Empty(AndroidPopUpBase.Shown);

			// Reopening the menu without playing a chapter shows no prompt either.
			EngineHost.Reset();
			MenuScene.Register().Open();
			EngineHost.RunSeconds(0.5f);
			Assert.Empty(AndroidPopUpBase.Shown);
			Assert.Equal(RateScript.RATE_NEVER, PlayerPrefs.GetString(RateScript.RATE_CHOICE));

			// A different stored version resets the choice to Later as soon as the menu opens and
			// records the current version.
			PlayerPrefs.SetString(Settings.CD_PPREFS_VER, "1.0");
			EngineHost.Reset();
			MenuScene.Register().Open();
			Assert.Equal(RateScript.RATE_LATER, PlayerPrefs.GetString(RateScript.RATE_CHOICE));
			Assert.Equal(Settings.CD_CURRENT_VER, PlayerPrefs.GetString(Settings.CD_PPREFS_VER));
		}

		[Fact]
		public void ShareSendsTheIntentWithTheLogo()
		{
			menu.Open();
			menu.TapAndWait(menu.share, 0.1f);
			var intent = Assert.Single(AndroidSocialGate.Started);
			Assert.Equal("Share Chicky Duo with your friends and family!", intent.caption);
			Assert.Contains("#chickyduo", intent.message);
			Assert.Equal("Logo", intent.texture.name);
		}

		[Theory]
		[InlineData("Twitter", "https://twitter.com/examplestudio")]
		[InlineData("Facebook", "https://www.facebook.com/examplestudio")]
		public void FollowUsLeadsToTheChosenPage(string network, string page)
		{
			menu.Open();
			// Yes leads to a second pop-up to pick a network; the page opens only once that pop-up
			// is answered.
			AndroidPopUpBase.NextAnswer = "Yes";
			menu.TapAndWait(menu.follow, 0.1f);
			Assert.Equal(2, AndroidPopUpBase.Shown.Count);
			Assert.Empty(EngineHost.OpenedUrls);
			AndroidPopUpBase.NextAnswer = network;
			EngineHost.RunSeconds(0.1f);
			Assert.Equal(new[] { page }, EngineHost.OpenedUrls);
		}

		[Fact]
		public void FollowUsAnsweredNoOpensNothing()
		{
			menu.Open();
			// No ends the flow after a single pop-up.
			AndroidPopUpBase.NextAnswer = "No";
			menu.TapAndWait(menu.follow, 0.5f);
			Assert.Single(AndroidPopUpBase.Shown);
			Assert.Empty(EngineHost.OpenedUrls);
		}
	}
}
