/*
 * Drives the menu's iCloud button as a player would. Answers queued in GUIXT.Answers are consumed
 * in order by the alerts the button raises, GUIXT.Shown records every alert, and iCloudPrefs plays
 * the cloud store. The constructor registers the art and menu and marks the run as a device, so
 * each test only sets the account, network state and prefs before opening the menu.
 */
using System.Linq;
using Scenes;
using U3DXT.Core;
using U3DXT.iOS.Data;
using U3DXT.iOS.GUI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The menu's iCloud button, tapped as a player taps it, answering the alerts it shows.</summary>
	public class ICloudTests : World
	{
		readonly MenuScene menu;

		public ICloudTests()
		{
			Art.Register();
			menu = MenuScene.Register();
			CoreXT.IsDevice = true;
		}

		/// <summary>
		/// Answers must be queued before the tap so that each alert in the chain takes the next
		/// one; an alert that finds the queue empty stays open.
		/// </summary>
		void TapAnswering(params string[] answers)
		{
			foreach (string answer in answers) GUIXT.Answers.Enqueue(answer);
			menu.TapAndWait(menu.iCloud, 0.2f);
		}

		static GUIXT.Alert LastAlert { get { return GUIXT.Shown.Last(); } }

		[Fact]
		public void UploadWritesTheProgressIntoTheStoreAndAnExistingSaveAsksToConfirm()
		{
			PlayerPrefs.SetString("Chapter2", "Unlocked");
			PlayerPrefs.SetInt("ACH_01", 1);
			PlayerPrefs.SetInt("Chapter3_Ending1", 1);
			PlayerPrefs.SetFloat("Playtime_Scene1", 12.5f);
			PlayerPrefs.SetInt("Feathers", 7);
			iCloudPrefs.SetAccount("player");
			menu.Open();

			// The sequence is Sync, then Upload, then OK on the success alert.
			TapAnswering("Sync", "Upload", "OK");
			Assert.Equal("iCloud Upload Successful", LastAlert.title);
			Assert.Equal("Unlocked", iCloudPrefs.GetString("Chapter2"));
			// Keys never set locally are still written: Chapter3 goes up as "Locked" and ACH5_04
			// exists. The counters come out as 2 chapters and 1 achievement.
			Assert.Equal("Locked", iCloudPrefs.GetString("Chapter3"));
			Assert.Equal(2, iCloudPrefs.GetInt("ChaptersUnlocked"));
			Assert.Equal(1, iCloudPrefs.GetInt("ACH_01"));
			Assert.True(iCloudPrefs.HasKey("ACH5_04"));
			Assert.Equal(1, iCloudPrefs.GetInt("AchievementsUnlocked"));
			Assert.Equal(1, iCloudPrefs.GetInt("Chapter3_Ending1"));
			Assert.Equal(12.5f, iCloudPrefs.GetFloat("Playtime_Scene1"));
			Assert.Equal(7, iCloudPrefs.GetInt("Feathers"));
			// With a save now in the store, the next upload first asks for confirmation.
			Assert.Equal(1, iCloudPrefs.GetInt("iCloudSaveData"));
			Assert.True(iCloudPrefs.Synchronizations > 0);

			PlayerPrefs.SetInt("Feathers", 8);
			TapAnswering("Sync", "Upload");
			Assert.Equal("iCloud Upload", LastAlert.title);
			Assert.Equal(new[] { "Cancel", "Upload" }, LastAlert.buttons);
			// The confirmation is still unanswered here, so the store keeps the old count of 7.
			Assert.Equal(7, iCloudPrefs.GetInt("Feathers"));
			TapAnswering();
			// An Upload answer queued later is taken within 0.1 s, completing the upload with the
			// new count of 8.
			GUIXT.Answers.Enqueue("Upload");
			EngineHost.RunSeconds(0.1f);
			Assert.Equal("iCloud Upload Successful", LastAlert.title);
			Assert.Equal(8, iCloudPrefs.GetInt("Feathers"));
		}

		[Fact]
		public void DownloadBringsEveryKeyBackWithItsTypeAndRefreshesTheMenu()
		{
			iCloudPrefs.SetAccount("player");
			// Seeds the store with every chapter, achievement, ending, playtime and counter key so
			// the download can be checked key by key and type by type.
			foreach (string chapter in new[] { "Chapter2", "Chapter3", "Chapter4", "Chapter5" })
				iCloudPrefs.SetString(chapter, chapter == "Chapter2" ? "Unlocked" : "Locked");
			foreach (string code in new[] { "ACH0_01", "ACH0_02", "ACH0_03", "ACH0_04", "ACH_01", "ACH_02", "ACH_03", "ACH_04",
				"ACH2_01", "ACH2_02", "ACH2_03", "ACH2_04", "ACH3_01", "ACH3_02", "ACH3_03", "ACH3_04",
				"ACH4_01", "ACH4_02", "ACH4_03", "ACH4_04", "ACH5_01", "ACH5_02", "ACH5_03", "ACH5_04",
				"Chapter3_Ending1", "Chapter3_Ending2", "Chapter5_Ending1", "Chapter5_Ending2" })
				iCloudPrefs.SetInt(code, code == "ACH_02" ? 1 : 0);
			for (int scene = 1; scene <= 8; scene++) iCloudPrefs.SetFloat("Playtime_Scene" + scene, scene * 10f);
			iCloudPrefs.SetInt("ChaptersUnlocked", 2);
			iCloudPrefs.SetInt("AchievementsUnlocked", 1);
			iCloudPrefs.SetInt("iCloudSaveData", 1);
			iCloudPrefs.SetInt("Feathers", 9);
			menu.Open();
			// Before the download, chapter 2 shows its locked photo.
			Assert.Equal("Menu_Photo_Chapter_2_Locked", MenuScene.SpriteOf(menu.chapters[1]));

			// The sequence is Sync, then Download, then Download again to confirm.
			TapAnswering("Sync", "Download", "Download");
			Assert.Equal("iCloud Download Successful", LastAlert.title);
			Assert.DoesNotContain(GUIXT.Shown, a => a.title == "iCloud Sync Failed");
			Assert.Equal("Unlocked", PlayerPrefs.GetString("Chapter2"));
			Assert.Equal(1, PlayerPrefs.GetInt("ACH_02"));
			Assert.Equal(30f, PlayerPrefs.GetFloat("Playtime_Scene3"));
			Assert.Equal(9, PlayerPrefs.GetInt("Feathers"));
			// The menu refreshes without being reopened: chapter 2 is unlocked and accessible,
			// chapter 3 stays locked, and the ACH_02 icon is fully opaque.
			Assert.Equal("Menu_Photo_Chapter_2", MenuScene.SpriteOf(menu.chapters[1]));
			Assert.True(menu.chapters[1].GetComponent<ChapterSelection>().IsAccessible());
			Assert.Equal("Menu_Photo_Chapter_3_Locked", MenuScene.SpriteOf(menu.chapters[2]));
			Assert.Equal(1f, menu.icons["ACH_02"].color.a);
			Assert.True(AchievementManager.Instance.GetAchievementModel("ACH_02").isAchieved);
		}

		[Fact]
		public void WithoutICloudTheButtonIsHalfTransparentAndTellsWhy()
		{
			EngineHost.Reachability = NetworkReachability.NotReachable;
			menu.Open();
			// Without a network the button is drawn at half alpha, and tapping it explains why.
			Assert.Equal(0.5f, menu.iCloud.GetComponent<tk2dSprite>().color.a);
			TapAnswering("OK");
			Assert.StartsWith("No internet connection", LastAlert.message);
			// With the network back but no account, the alert names the missing login instead.
			EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			TapAnswering("OK");
			Assert.StartsWith("You are not logged in to iCloud", LastAlert.message);

			CoreXT.IsDevice = false;
			// Off device the tap raises no alert, so the count stays 2.
			TapAnswering();
			Assert.Equal(2, GUIXT.Shown.Count);
			iCloudPrefs.SetAccount("player");
			// Setting an account restores full alpha without another tap.
			Assert.Equal(1f, menu.iCloud.GetComponent<tk2dSprite>().color.a);
		}
	}
}
