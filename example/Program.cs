// The start: a small console player. It does the Unity player's part for the game's scripts: it
// registers the scenes it plays (the engine stand-in has no scene files; Scenes/ builds the objects
// each one holds), loads the first one, plays the taps a player makes and prints each level load and
// the state that changes. It plays an Android release build whose expansion file is not downloaded
// yet, then the way into chapter 1: the menu, the opening story (skipped) and Scene1's first tap.
using System;
using System.IO;
using Scenes;
using UnityEngine;

static class Program
{
	static void Say(string what) { Console.WriteLine("[{0,6:F2}s] {1}", Time.time, what); }

	static bool Until(Func<bool> condition, float seconds = 15f) { return EngineHost.RunUntil(condition, seconds); }

	/// <summary>Whether a tap at the point reaches the scene, not the input blocker.</summary>
	static bool Free(Vector2 at) { return Physics2D.Raycast(at, Vector2.zero).collider.name != "InputBlocker"; }

	static void Tap(string what, Vector2 at)
	{
		Say("tap " + what);
		EngineHost.Tap(at);
	}

	static int Main()
	{
		EngineHost.Reset();
		EngineHost.Platform = RuntimePlatform.Android;
		EngineHost.IsDebugBuild = false;
		string expansion = Path.Combine(Path.GetTempPath(), "example-obb-" + Path.GetRandomFileName());
		GooglePlayDownloader.ExpansionFolder = expansion;
		EngineHost.LevelLoaded += name => Say("level loaded: " + name);

		LaunchScene launch = LaunchScene.Register(true, true);
		Art.Register();
		MenuScene menu = MenuScene.Register();
		OpeningStoryScene story = OpeningStoryScene.Register();
		Scene1Scene scene1 = Scene1Scene.Register();

		EngineHost.LoadLevel("launch");
		float shownAlpha = -1f;
		int fetches = 0;
		bool fetched = false;
		bool ok = Until(() =>
		{
			if (GooglePlayDownloader.FetchCount > fetches)
			{
				fetches++;
				Say("expansion file download started; the downloader's screen pauses the player");
			}
			if (!fetched && File.Exists(Path.Combine(expansion, GooglePlayDownloader.MainObbName)))
			{
				fetched = true;
				Say(string.Format("expansion file fetched after {0:F2}s of real time; the player resumes", Time.realtimeSinceStartup));
			}
			if (launch.blackscreen && launch.blackscreen.color.a - shownAlpha >= 0.25f)
			{
				shownAlpha = launch.blackscreen.color.a;
				Say(string.Format("splash black screen alpha {0:F2}", shownAlpha));
			}
			return Application.loadedLevelName == "MainMenu";
		});
		ok = ok && fetched;
		if (Directory.Exists(expansion)) Directory.Delete(expansion, true);

		ok = ok && Until(() => !menu.shader.GetComponent<BoxCollider2D>().enabled);
		Say(string.Format("menu faded in; music {0}, BGM volume {1:F1}", AudioController.CurrentMusic, AudioController.GetCategoryVolume("BGM")));
		Tap("Start", MenuScene.At(menu.start));
		ok = ok && Until(() => Free(MenuScene.At(menu.chapters[0])));
		Say("camera at chapter selection, y " + menu.camera.transform.position.y);
		Tap("chapter 1", MenuScene.At(menu.chapters[0]));
		ok = ok && Until(() => Application.loadedLevelName == "OpeningStory");

		EngineHost.Frame();
		Tap("Skip", story.skip.transform.position);
		ok = ok && Until(() => Application.loadedLevelName == "Scene1");
		Say("crash point recorded: " + PlayerPrefs.GetString(Settings.CRASH_INFO));

		ok = ok && Until(() => Free(StageScene.At(scene1.knock)));
		Say("Scene1 intro over: the egg jumped, input is free");
		Tap("the hay above the nest (1F_EM)", StageScene.At(scene1.knock));
		Say("the egg plays " + scene1.egg.GetComponent<tk2dSpriteAnimator>().CurrentClip.name + "; buttons hidden, input blocked");
		ok = ok && Until(() => scene1.scene._topHayClicked == 1 && StageScene.Shown(scene1.jump));
		Say("the top hay shook and dropped (knocks: " + scene1.scene._topHayClicked + "); the nest's buttons are back");

		Console.WriteLine(ok ? "The start played through to Scene1's first tap." : "The start did not play through.");
		return ok ? 0 : 1;
	}
}
