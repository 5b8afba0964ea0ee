/*
 * Checks the launch level: the splash fade and the Android expansion-file downloader that runs
 * before the menu. LaunchScene.Register builds the level with the flags each test needs, and
 * MainMenu is registered as an empty level so arriving there can be asserted. Platform, debug
 * build, expansion folder and fetch time are set on EngineHost and GooglePlayDownloader before
 * loading, because the downloader decides at load whether to skip, report an error, fetch or go
 * straight on.
 */
using System.IO;
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LaunchTests : World
	{
		void RegisterLaunch(bool downloadAtStart)
		{
			LaunchScene.Register(false, true, downloadAtStart);
			EmptyScene("MainMenu");
		}

		[Fact]
		public void SplashFadesInTheBlackScreenThenLoadsTheMenu()
		{
			LaunchScene launch = LaunchScene.Register(true, false);
			EmptyScene("MainMenu");
			EngineHost.LoadLevel("launch");
			EngineHost.Frame();
			// Frames of 0.25 s: after the first, the fade is about half done and the level is
			// still launch; after the second, alpha is 1 and the menu has loaded.
			EngineHost.Frame(0.25f);
			Color halfway = launch.blackscreen.color;
			Assert.Equal(new[] { 1f, 1f, 1f }, new[] { halfway.r, halfway.g, halfway.b });
			Assert.InRange(halfway.a, 0.45f, 0.55f);
			Assert.Equal("launch", Application.loadedLevelName);

			EngineHost.Frame(0.25f);
			Assert.Equal(1f, launch.blackscreen.color.a);
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		/// <summary>
		/// A non-Android platform, an Android debug build, or a launch told not to download all go
		/// straight to the menu, with no message and no fetch.
		/// </summary>
		[Theory]
		[InlineData(RuntimePlatform.IPhonePlayer, false, true)]
		[InlineData(RuntimePlatform.Android, true, true)]
		[InlineData(RuntimePlatform.Android, false, false)]
		public void DownloaderSkipsToTheMenuOffAndroidReleaseDownloads(RuntimePlatform platform, bool debugBuild, bool downloadAtStart)
		{
			EngineHost.Platform = platform;
			EngineHost.IsDebugBuild = debugBuild;
			RegisterLaunch(downloadAtStart);
			EngineHost.LoadLevel("launch");
			EngineHost.Frame();
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Empty(AndroidMessage.Shown);
			Assert.Equal(0, GooglePlayDownloader.FetchCount);
		}

		[Fact]
		public void DownloaderWithoutExpansionPathShowsTheErrorThenLoadsTheMenu()
		{
			EngineHost.Platform = RuntimePlatform.Android;
			EngineHost.IsDebugBuild = false;
			// On Android release builds with no expansion folder set, the downloader shows the
			// error and still moves on to the menu.
			RegisterLaunch(true);
			EngineHost.LoadLevel("launch");
			EngineHost.Frame();
			AndroidMessage shown = Assert.Single(AndroidMessage.Shown);
			Assert.Equal("Error", shown.title);
			Assert.Equal("APK expansion path not found!", shown.message);
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		[Fact]
		public void DownloaderFetchesTheMainObbAndWaitsForItBeforeTheMenu()
		{
			// A unique temp path that is not created here; the file found under it later proves
			// the fetch wrote there.
			string folder = Path.Combine(Path.GetTempPath(), "obb-" + Path.GetRandomFileName());
			EngineHost.Platform = RuntimePlatform.Android;
			EngineHost.IsDebugBuild = false;
			GooglePlayDownloader.ExpansionFolder = folder;
			// The fetch takes 2 simulated seconds, so at 1.5 s the level is still launch and the
			// menu follows within 2 s more.
			GooglePlayDownloader.FetchSeconds = 2f;
			// The launch scene with the splash too: the downloader's screen pauses the player, splash and all.
			LaunchScene.Register(true, true);
			EmptyScene("MainMenu");
			try
			{
				EngineHost.LoadLevel("launch");
				EngineHost.Frame();
				Assert.Equal(1, GooglePlayDownloader.FetchCount);
				EngineHost.RunSeconds(1.5f);
				Assert.Equal("launch", Application.loadedLevelName);

				Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", 2f));
				Assert.True(File.Exists(Path.Combine(folder, GooglePlayDownloader.MainObbName)));
				Assert.InRange(Time.realtimeSinceStartup, 2f, 2.6f);
				// Real time passes about 2 s while game time stays below 1, which is how the
				// paused player shows in the clocks.
				Assert.True(Time.time < 1f);
				Assert.Empty(AndroidMessage.Shown);
			}
			finally { Directory.Delete(folder, true); }
		}

		[Fact]
		public void DownloaderWithTheMainObbAlreadyThereLoadsTheMenuWithoutFetching()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obb-" + Path.GetRandomFileName())).FullName;
			// A one-byte main OBB already present is enough to skip the fetch entirely.
			File.WriteAllBytes(Path.Combine(folder, GooglePlayDownloader.MainObbName), new byte[1]);
			EngineHost.Platform = RuntimePlatform.Android;
			EngineHost.IsDebugBuild = false;
			GooglePlayDownloader.ExpansionFolder = folder;
			RegisterLaunch(true);
			try
			{
				EngineHost.LoadLevel("launch");
				EngineHost.Frame();
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.Equal(0, GooglePlayDownloader.FetchCount);
			}
			finally { Directory.Delete(folder, true); }
		}

		[Theory]
		[InlineData(RuntimePlatform.OSXEditor, true)]
		[InlineData(RuntimePlatform.WindowsEditor, true)]
		[InlineData(RuntimePlatform.Android, false)]
		public void CustomLoggerLogsOnlyInTheEditor(RuntimePlatform platform, bool logs)
		{
			EngineHost.Platform = platform;
			var console = new StringWriter();
			TextWriter previous = System.Console.Out;
			// Console output is captured and restored in finally, so later tests write to the real
			// console even if Log throws.
			System.Console.SetOut(console);
			try { CustomLogger.Log("hello"); }
			finally { System.Console.SetOut(previous); }
			Assert.Equal(logs, console.ToString().Contains("hello"));
		}
	}
}
