/*
 * Checks two camera-bound helpers. DeveloperMode starts with its collider off, parents itself to
 * the main camera after one frame and stays with the camera of each newly loaded level;
 * SetDeveloperMode 1 to 3 then switch the frame counter and the UI on and off. UIAligner places
 * its object relative to the camera view with offsets, following the camera each frame only when
 * anchorOnUpdate is set, and on demand through Realign.
 */
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DeveloperModeTests : World
	{
		[Fact]
		public void TheDevModeToggleFollowsTheCameraAcrossLoadsAndCyclesItsModes()
		{
			StageScene.Boot();
			OpeningStoryScene.Register();
			// The Scene1 stage is registered up front so that the real menu path, Start, chapter 1
			// and Skip, can later load it.
			TeamStage stage = TeamStage.Register<InteractionBase>("Scene1");
			DeveloperMode dev = Object.FindObjectOfType<DeveloperMode>();
			Assert.False(dev.GetComponent<BoxCollider2D>().enabled);
			EngineHost.Frame();
			Assert.Equal("Main Camera", dev.transform.parent.name);
			// Position after the first frame: x −512, y 150 + 384 = 534.
			Assert.Equal(new Vector2(-512, 150 + 384), (Vector2)dev.transform.position);

			var menu = Object.FindObjectOfType<NavigationBridge>();
			EngineHost.RunSeconds(1.2f);
			EngineHost.Tap(menu.start.transform.position);
			EngineHost.RunSeconds(1.1f);
			EngineHost.Tap(menu.chapterParent.transform.GetChild(0).position);
			EngineHost.Frame();
			Assert.Equal("OpeningStory", Application.loadedLevelName);
			EngineHost.Tap(GameObject.Find("Skip").transform.position);
			EngineHost.Frame();
			Assert.Equal("Scene1", Application.loadedLevelName);

			// After two level loads the toggle is attached to Scene1's camera object itself.
			Assert.Same(stage.camera.transform, dev.transform.parent);
			GameObject frameCounter = GameObject.FindGameObjectWithTag("DeveloperMode");
			Assert.Null(frameCounter);
			GameObject ui = stage.camera.transform.Find("UI").gameObject;
			// Mode 1 shows the frame counter, mode 2 hides both the UI and the pause button, and
			// mode 3 brings both back.
			dev.SetDeveloperMode(1);
			Assert.True(GameObject.Find("FrameCounter").activeSelf);
			dev.SetDeveloperMode(2);
			Assert.False(ui.activeSelf);
			Assert.False(stage.pauseButton.gameObject.activeSelf);
			dev.SetDeveloperMode(3);
			Assert.True(ui.activeSelf && stage.pauseButton.gameObject.activeSelf);
		}

		/// <summary>
		/// With the camera at (100, 50): TopRight expects (100 + 512 − 102.4, 50 + 384 − 76.8) =
		/// (509.6, 357.2), and Middle expects (202.4, −26.8).
		/// </summary>
		[Theory]
		[InlineData(Align.TopRight, 10f, 10f, false, 100f + 512 - 102.4f, 50f + 384 - 76.8f)]
		[InlineData(Align.Middle, 20f, -20f, false, 100f + 102.4f, 50f - 76.8f)]
		[InlineData(Align.BottomLeft, -150f, 0f, true, 100f - 512, 50f - 384)]
		public void UIAlignerPinsItsObjectToTheCameraView(Align align, float offsetX, float offsetY, bool onUpdate, float x, float y)
		{
			UIAligner aligner = null;
			// The level factory builds the camera and the aligner and keeps the aligner in a
			// captured variable so the test can read it after loading.
			EngineHost.RegisterScene("Aligned", () =>
			{
				var cam = new GameObject("Main Camera") { tag = "MainCamera" };
				cam.transform.position = new Vector3(100, 50, -10);
				cam.AddComponent<Camera>();
				aligner = new GameObject("Corner").AddComponent<UIAligner>();
				aligner.align = align;
				aligner.offsetX = offsetX;
				aligner.offsetY = offsetY;
				aligner.anchorOnUpdate = onUpdate;
			});
			EngineHost.LoadLevel("Aligned");
			EngineHost.Frame();
			Assert.Equal(new Vector2(x, y), (Vector2)aligner.transform.position);

			Camera.main.transform.position = new Vector3(300, 50, -10);
			EngineHost.Frame();
			// After the camera moves 200 to the right, only an aligner set to follow updates moves
			// on the next frame; any other aligner follows once Realign is called.
			Assert.Equal(onUpdate ? x + 200 : x, aligner.transform.position.x, 3);
			aligner.Realign();
			Assert.Equal(x + 200, aligner.transform.position.x, 3);
		}
	}
}
