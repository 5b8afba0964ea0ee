/*
 * Turns the opening story's pages with the arrow buttons and with swipes. It checks the page
 * index, the sounds played, the storyboard depth and the left arrow's state, and that Scene1 loads
 * after the last page or on skip. The constructor registers an empty Scene1 for the story to load,
 * then loads the story and runs one frame so the first page is ready.
 */
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class OpeningStoryTests : World
	{
		readonly OpeningStoryScene scene;

		public OpeningStoryTests()
		{
			StageScene.Boot();
			EmptyScene("Scene1");
			scene = OpeningStoryScene.Register();
			EngineHost.LoadLevel("OpeningStory");
			EngineHost.Frame();
		}

		/// <summary>
		/// 0.3 seconds after the tap is enough for a page turn to finish.
		/// </summary>
		void TapAndWait(GameObject go) { EngineHost.Tap(go.transform.position); EngineHost.RunSeconds(0.3f); }
		/// <summary>
		/// Indexes from the end of the list, so it throws if nothing has played yet.
		/// </summary>
		string LastSound { get { return AudioController.Played[AudioController.Played.Count - 1]; } }

		[Fact]
		public void ArrowsAndSwipesTurnTheSevenPagesAndTheLastLoadsScene1()
		{
			Assert.Equal("Layer1Loop", LastSound);
			TapAndWait(scene.right);
			Assert.Equal(2, scene.story._current);
			Assert.Equal(-10f, scene.storyboard.transform.position.z);
			// The turn's three sounds come just before the newest entry, so the range starts four
			// from the end and stops one short.
			Assert.Equal(new[] { "UI_Transition", "Layer2", "Layer2Loop" }, AudioController.Played.GetRange(AudioController.Played.Count - 4, 3));
			Assert.Equal(1f, scene.left.transform.localScale.x);
			Assert.True(scene.left.GetComponent<BoxCollider2D>().enabled);

			// Swiping right to left goes forward one page; swiping left to right goes back.
			EngineHost.Swipe(new Vector2(200, -200), new Vector2(-200, -200));
			EngineHost.RunSeconds(0.3f);
			Assert.Equal(3, scene.story._current);
			Assert.Equal("Layer3", LastSound);
			EngineHost.Swipe(new Vector2(-200, -200), new Vector2(200, -200));
			EngineHost.RunSeconds(0.3f);
			Assert.Equal(2, scene.story._current);
			TapAndWait(scene.left);
			Assert.Equal(1, scene.story._current);
			Assert.Equal(0f, scene.storyboard.transform.position.z);
			Assert.Equal(0f, scene.left.transform.localScale.x);
			Assert.False(scene.left.GetComponent<BoxCollider2D>().enabled);

			// Five taps take the story from page 1 to page 6 and it stays loaded; the next tap
			// loads Scene1.
			for (int page = 2; page < 7; page++) TapAndWait(scene.right);
			Assert.Equal("Layer6", AudioController.Played[AudioController.Played.Count - 2]);
			Assert.Equal("OpeningStory", Application.loadedLevelName);
			TapAndWait(scene.right);
			Assert.Equal("Scene1", Application.loadedLevelName);
		}

		[Fact]
		public void SkipLoadsScene1()
		{
			TapAndWait(scene.skip);
			Assert.Equal("Scene1", Application.loadedLevelName);
			// Skipping also stores Scene1 under the crash-info key.
			Assert.Equal("Scene1", PlayerPrefs.GetString(Settings.CRASH_INFO));
		}
	}
}
