// The start: a small console player. It does the Unity player's part for the game's scripts:
// it registers the scenes it plays (the engine stand-in has no scene files), loads the first one,
// runs frames and prints each level load and the state that changes. It plays an Android release
// build whose expansion file is not downloaded yet, so both parts of the launch scene have work.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main()
	{
		EngineHost.Reset();
		EngineHost.Platform = RuntimePlatform.Android;
		EngineHost.IsDebugBuild = false;
		string expansion = Path.Combine(Path.GetTempPath(), "example-obb-" + Path.GetRandomFileName());
		GooglePlayDownloader.ExpansionFolder = expansion;
		EngineHost.LevelLoaded += name => Console.WriteLine("[{0,5:F2}s] level loaded: {1}", Time.time, name);

		tk2dSprite blackscreen = null;
		EngineHost.RegisterScene("launch", () =>
		{
			blackscreen = new GameObject("blackscreen").AddComponent<tk2dSprite>();
			blackscreen.color = Color.clear;
			new GameObject("Splashscreen").AddComponent<Splashscreen>().blackscreen = blackscreen.gameObject;
			new GameObject("Downloader").AddComponent<AndroidOBBDownloader>().downloadAtStart = true;
		});
		EngineHost.RegisterScene("MainMenu", () => { });

		EngineHost.LoadLevel("launch");
		float shownAlpha = -1f;
		int fetches = 0;
		bool reached = EngineHost.RunUntil(() =>
		{
			if (GooglePlayDownloader.FetchCount != fetches)
			{
				fetches = GooglePlayDownloader.FetchCount;
				Console.WriteLine("[{0,5:F2}s] expansion file download started", Time.time);
			}
			if (blackscreen && blackscreen.color.a - shownAlpha >= 0.25f)
			{
				shownAlpha = blackscreen.color.a;
				Console.WriteLine("[{0,5:F2}s] splash black screen alpha {1:F2}", Time.time, shownAlpha);
			}
			return Application.loadedLevelName == "MainMenu";
		}, 10f);
		if (Directory.Exists(expansion)) Directory.Delete(expansion, true);
		Console.WriteLine(reached ? "The launch reached MainMenu." : "The launch did not reach MainMenu.");
		return reached ? 0 : 1;
	}
}
