/*
 * Registers a "launch" scene whose builder can add a splash with a clear black-screen sprite and
 * an expansion-file downloader. Both are stored on the returned instance, so callers can reach
 * them once the scene has been built.
 */
using UnityEngine;

namespace Scenes
{
	/// <summary>The launch scene: the splash with its black screen, and the expansion-file downloader.</summary>
	public class LaunchScene
	{
		public tk2dSprite blackscreen;
		public AndroidOBBDownloader downloader;

		public static LaunchScene Register(bool splash, bool downloader, bool downloadAtStart = true)
		{
			var s = new LaunchScene();
			// The lambda captures s and the flags. Both fields are set only inside it, so they
			// stay null until the builder runs, and a field stays null for good when its flag is
			// false.
			EngineHost.RegisterScene("launch", () =>
			{
				if (splash)
				{
					s.blackscreen = new GameObject("blackscreen").AddComponent<tk2dSprite>();
					s.blackscreen.color = Color.clear;
					new GameObject("Splashscreen").AddComponent<Splashscreen>().blackscreen = s.blackscreen.gameObject;
				}
				if (downloader)
				{
					s.downloader = new GameObject("Downloader").AddComponent<AndroidOBBDownloader>();
					s.downloader.downloadAtStart = downloadAtStart;
				}
			});
			return s;
		}
	}
}
