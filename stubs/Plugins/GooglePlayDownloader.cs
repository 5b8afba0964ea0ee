// Stand-in for the Google Play OBB downloader. Not the plugin's code: written from the game's calls.
// No store here: the host sets the expansion folder. A fetch brings the downloader's screen in front of
// the player, which waits paused, as on a device; FetchSeconds later the main OBB file is written into
// the folder, as a finished download would, and the screen closes.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	/// <summary>The expansion folder the device reports; null when it has none. Set by the host.</summary>
	public static string ExpansionFolder;
	public static float FetchSeconds = 1f;
	public const string MainObbName = "main.1.obb";
	public static int FetchCount;
	static float fetchedAt = -1f;

	static GooglePlayDownloader()
	{
		EngineHost.OutsideUpdate += Update;
		EngineHost.WorldReset += () => { ExpansionFolder = null; FetchSeconds = 1f; FetchCount = 0; fetchedAt = -1f; };
	}

	public static string GetExpansionFilePath() { return ExpansionFolder; }

	public static string GetMainOBBPath(string expansionFilePath)
	{
		string path = Path.Combine(expansionFilePath, MainObbName);
		return File.Exists(path) ? path : null;
	}

	public static void FetchOBB()
	{
		FetchCount++;
		fetchedAt = Time.realtimeSinceStartup;
		EngineHost.OutsideScreenInFront = true;
	}

	static void Update()
	{
		if (fetchedAt < 0f || Time.realtimeSinceStartup - fetchedAt < FetchSeconds) return;
		fetchedAt = -1f;
		Directory.CreateDirectory(ExpansionFolder);
		File.WriteAllBytes(Path.Combine(ExpansionFolder, MainObbName), new byte[] { 1, 2, 3, 4 });
		EngineHost.OutsideScreenInFront = false;
	}
}
