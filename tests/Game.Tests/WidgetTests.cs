/*
 * Tests small components, each in a level built by Load. Each level holds a main camera at z -10
 * with orthographic size 384 and a tk2dCamera, plus whatever the test's build action adds. Thing
 * makes a sprite with a 50 by 50 collider at a point so it can be tapped or pressed there. The
 * tests cover the display setup, tap and press widgets, alpha and glow tweens, collider switching,
 * parallax, level and time-scale shortcuts, and debug tools. The debug tools write to standard
 * output, which Console captures, or to a label or PlayerPrefs.
 */
using System;
using System.IO;
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Display setup, small scene widgets, level shortcuts and debug tools, each in a plain scene.</summary>
	public class WidgetTests : World
	{
		/// <summary>
		/// Reassigned whenever a level built by Load loads, so build actions and later asserts use
		/// that level's camera.
		/// </summary>
		Camera camera;

		/// <summary>A level holding a main camera (with tk2d's camera) and whatever the test adds.</summary>
		void Load(string level, Action build)
		{
			// The camera is assigned before build() runs, so the build action can use it.
			EngineHost.RegisterScene(level, () =>
			{
				var cam = new GameObject("Main Camera") { tag = "MainCamera" };
				cam.transform.position = new Vector3(0, 0, -10);
				camera = cam.AddComponent<Camera>();
				camera.orthographicSize = 384;
				cam.AddComponent<tk2dCamera>();
				build();
			});
			EngineHost.LoadLevel(level);
		}

		/// <summary>
		/// Creates a named object at (x, y, 0) with a sprite and a 50 by 50 box collider, then adds
		/// T and returns it.
		/// </summary>
		static T Thing<T>(string name, float x = 0, float y = 0) where T : Component
		{
			var go = new GameObject(name);
			go.transform.position = new Vector3(x, y, 0);
			go.AddComponent<tk2dSprite>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(50, 50);
			return go.AddComponent<T>();
		}

		static string Console(Action act)
		{
			var text = new StringWriter();
			// Standard output goes to a StringWriter and is restored in finally, so a failing
			// action does not leave it redirected.
			TextWriter before = System.Console.Out;
			System.Console.SetOut(text);
			try { act(); }
			finally { System.Console.SetOut(before); }
			return text.ToString();
		}

		[Fact]
		public void DisplaySetupAddsTheSessionOverrideSetsTheFilterAndSwapsSprites()
		{
			// A 64 by 64 texture placed in a sprite collection, so the filter the setup chooses
			// can be read from it.
			Texture2D texture = new Texture2D(64, 64);
			CameraBorders border = null;
			Load("Display", () =>
			{
				camera.gameObject.AddComponent<CameraInitializer>();
				var collection = new GameObject("Collection").AddComponent<tk2dSpriteCollectionData>();
				collection.textures = new Texture[] { texture };
				Thing<ChangeSpriteByFilter>("Tree");
				Thing<ScaleOnMultiResolution>("Bush");
				// Movement and the tracker are disabled, so the camera moves only when the test
				// moves it.
				StageScene.Character("Chicky", "Player", 0, 0, 75, new string[0], "Idle/2").GetComponent<Movement>().enabled = false;
				camera.gameObject.AddComponent<CameraTracker>().enabled = false;
				new GameObject("LeftBorder") { tag = "CameraBorder" }.transform.position = new Vector3(-900, 0, 0);
				new GameObject("RightBorder") { tag = "CameraBorder" }.transform.position = new Vector3(900, 0, 0);
				// A left border at -1200, beyond the -900 camera border.
				border = Thing<CameraBorders>("LeftEdge", -1200);
				border.side = Borderside.Left;
			});
			// The camera initializer adds a CurrentSession override of 1024 by 768 that fits
			// height, and sets the texture's filter to bilinear.
			tk2dCameraResolutionOverride session = camera.GetComponent<tk2dCamera>().CurrentResolutionOverride;
			Assert.Equal("CurrentSession", session.name);
			Assert.Equal(new[] { 1024, 768 }, new[] { session.width, session.height });
			Assert.Equal(tk2dCameraResolutionOverride.AutoScaleMode.FitHeight, session.autoScaleMode);
			Assert.Equal(FilterMode.Bilinear, texture.filterMode);
			Assert.Equal(FilterMode.Bilinear, RuntimeFilterChanger.GetFilterType());

			// After 0.6 seconds the tree shows Tree_Bilinear, the bush is scaled to 1.1 and
			// LeftEdge still exists.
			EngineHost.RunSeconds(0.6f);
			Assert.Equal("Tree_Bilinear", MenuScene.SpriteOf(GameObject.Find("Tree")));
			Assert.Equal(1.1f, GameObject.Find("Bush").transform.localScale.x);
			Assert.NotNull(GameObject.Find("LeftEdge"));

			// Two frames after the camera moves to -800, LeftEdge is gone and the tracker's left
			// border sits at -800.
			camera.transform.position = new Vector3(-800, 0, -10);
			EngineHost.RunFrames(2);
			Assert.Null(GameObject.Find("LeftEdge"));
			Assert.Equal(-800f, camera.GetComponent<CameraTracker>().GetLeftBorder().transform.position.x);

			// With a Native override on the camera, a bilinear request leaves the Point filter in
			// place and the bush keeps scale 1.
			texture.filterMode = FilterMode.Point;
			Load("Native", () =>
			{
				camera.GetComponent<tk2dCamera>().resolutionOverride = new[] { new tk2dCameraResolutionOverride { name = "Native", width = 1024, height = 768 } };
				new GameObject("Collection").AddComponent<tk2dSpriteCollectionData>().textures = new Texture[] { texture };
				Thing<ScaleOnMultiResolution>("Bush");
			});
			RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
			EngineHost.RunFrames(3);
			Assert.Equal(FilterMode.Point, texture.filterMode);
			Assert.Equal(1f, GameObject.Find("Bush").transform.localScale.x);
		}

		[Fact]
		public void SceneWidgetsHideReactivateBounceFadeGlowAndSwitchColliders()
		{
			GameObject target = null;
			Load("Widgets", () =>
			{
				target = new GameObject("Target");
				// Tapping the hider deactivates Target.
				Thing<DisableOnTap>("Hider", -300).disableThis = target;
				var reactivate = Thing<ReactivateAfterXSeconds>("Blinker", -200);
				// A tap turns Blinker's collider off; it comes back once the 1-second delay has
				// passed.
				reactivate._delay = 1f;
				reactivate.target = ActivationTarget.BOXCOLLIDER2D;
				// Pressing shrinks the Face child to 0.5 within 0.1 seconds, then it grows to 1.2
				// while held.
				var bounce = Thing<OnMouseScale>("Bouncer", -100);
				bounce.minScale = 0.5f;
				bounce.maxScale = 1.2f;
				Art.Child(bounce.gameObject, "Face", Vector3.zero);
				Thing<ObjectAlphaSetter>("Ghost", 0).alpha = 0.25f;
				Thing<AlphaTweener>("Fader", 100).startingAlpha = 0.5f;
				// A 3D BoxCollider, which BoxColliderSwitcher replaces with a BoxCollider2D.
				new GameObject("Old").AddComponent<BoxCollider>().gameObject.AddComponent<BoxColliderSwitcher>();
				var layer = new GameObject("Layer");
				var parallax = new GameObject("Parallax").AddComponent<ParallaxVertical>();
				parallax._object1 = layer;
				// Moving the parallax object 100 up moves the layer 50 down over a second.
				parallax._speed1 = 0.5f;
			});
			// One frame lets every widget start before the taps.
			EngineHost.Frame();

			EngineHost.Tap(new Vector2(-300, 0));
			Assert.False(target.activeSelf);

			EngineHost.Tap(new Vector2(-200, 0));
			Assert.False(GameObject.Find("Blinker").GetComponent<BoxCollider2D>().enabled);
			EngineHost.RunSeconds(1.1f);
			Assert.True(GameObject.Find("Blinker").GetComponent<BoxCollider2D>().enabled);

			Transform face = GameObject.Find("Bouncer").transform.GetChild(0);
			EngineHost.Press(new Vector2(-100, 0));
			EngineHost.RunSeconds(0.1f);
			Assert.Equal(0.5f, face.localScale.x, 2);
			EngineHost.RunSeconds(0.7f);
			Assert.Equal(1.2f, face.localScale.x, 2);
			EngineHost.Release();
			EngineHost.Frame();

			Assert.Equal(0.25f, GameObject.Find("Ghost").GetComponent<tk2dSprite>().color.a);
			var fader = GameObject.Find("Fader").GetComponent<AlphaTweener>();
			Assert.Equal(0.5f, fader.GetComponent<tk2dSprite>().color.a);
			// This Fade call brings the alpha from 0.5 to 0 within 0.6 seconds.
			fader.Fade(0.5f, 0f, 0.5f);
			EngineHost.RunSeconds(0.6f);
			Assert.Equal(0f, fader.GetComponent<tk2dSprite>().color.a);

			var glow = new GameObject("Glow");
			glow.AddComponent<tk2dSprite>();
			glow.AddComponent<GlowLoop>();
			// GlowLoop reaches alpha 1 at 0.7 seconds and 0 by 1.3; deactivating the object leaves
			// the alpha at 0.
			EngineHost.RunSeconds(0.7f);
			Assert.Equal(1f, glow.GetComponent<tk2dSprite>().color.a, 2);
			EngineHost.RunSeconds(0.6f);
			Assert.Equal(0f, glow.GetComponent<tk2dSprite>().color.a, 2);
			glow.SetActive(false);
			Assert.Equal(0f, glow.GetComponent<tk2dSprite>().color.a);

			GameObject old = GameObject.Find("Old");
			Assert.Null(old.GetComponent<BoxCollider>());
			Assert.NotNull(old.GetComponent<BoxCollider2D>());

			// A layer moves against its parallax object by the object's move times its speed, per second.
			GameObject.Find("Parallax").transform.position = new Vector3(0, 100, 0);
			EngineHost.RunSeconds(1f);
			Assert.Equal(-100f * 0.5f, GameObject.Find("Layer").transform.position.y, 3);
		}

		[Fact]
		public void LevelShortcutsLoadTheNextSceneAndSpeedTime()
		{
			// Scene4 is registered empty so LoadNextScene in Scene3 has a next level; in Scene8
			// the same component loads MainMenu.
			StageScene.Boot();
			EmptyScene("Scene4");
			Load("Scene3", () => Thing<LoadNextScene>("Next"));
			EngineHost.Tap(Vector2.zero);
			Assert.Equal("Scene4", Application.loadedLevelName);
			Load("Scene8", () => Thing<LoadNextScene>("Next"));
			EngineHost.Tap(Vector2.zero);
			Assert.Equal("MainMenu", Application.loadedLevelName);
			EngineHost.RunSeconds(1.2f);

			EmptyScene("Scene5");
			// With sceneToLoad 5, a tap on the object at y 1500 loads Scene5.
			Thing<OnTapLoadScene>("ToScene5", 0, 1500).sceneToLoad = 5;
			EngineHost.Tap(new Vector2(0, 1500));
			Assert.Equal("Scene5", Application.loadedLevelName);

			EmptyScene("Scene7");
			Load("Scene6", () =>
			{
				// FastForward sets a time scale of 3 while it is pressed or while the right arrow
				// key is held, and 1 on release; tapping ToScene7, left at its defaults, loads
				// Scene7.
				Thing<Timescaler>("FastForward", -200)._timescale = 3f;
				Thing<Timescaler>("ToScene7", 200);
			});
			EngineHost.Press(new Vector2(-200, 0));
			EngineHost.Frame();
			Assert.Equal(3f, Time.timeScale);
			Assert.Equal("Menu_ArrowBtn_On", MenuScene.SpriteOf(GameObject.Find("FastForward")));
			EngineHost.Release();
			EngineHost.Frame();
			Assert.Equal(1f, Time.timeScale);
			EngineHost.PressKey(KeyCode.RightArrow);
			EngineHost.Frame();
			Assert.Equal(3f, Time.timeScale);
			EngineHost.ReleaseKey(KeyCode.RightArrow);
			EngineHost.Frame();
			Assert.Equal(1f, Time.timeScale);
			EngineHost.Tap(new Vector2(200, 0));
			Assert.Equal("Scene7", Application.loadedLevelName);
		}

		[Fact]
		public void DebugToolsShowTheFrameRateLogWhatIsTappedAndWriteTheirFlags()
		{
			Load("Debug", () =>
			{
				new GameObject("FPS").AddComponent<HUDFPS>();
				new GameObject("Clicks").AddComponent<WhatIsClicked>();
				Thing<tk2dSpriteAnimator>("Bird", 100);
			});
			// 0.6 seconds run at 1/30 second per frame make the single FPS label read about 30.
			EngineHost.RunSeconds(0.6f, 1f / 30f);
			Assert.InRange(float.Parse(Assert.Single(EngineHost.Labels)), 29.9f, 30.1f);
			// A press on Bird makes WhatIsClicked print its name, and adding FindThis prints it as
			// well.
			Assert.Contains("Bird", Console(() => { EngineHost.Press(new Vector2(100, 0)); EngineHost.Frame(); }));
			EngineHost.Release();
			EngineHost.Frame();
			Assert.Contains("Bird", Console(() => { new GameObject("Finder").AddComponent<FindThis>(); EngineHost.Frame(); }));

			Art.Register();
			MenuScene menu = MenuScene.Register();
			menu.Open();
			Assert.False(menu.icons["ACH_01"].color.a == 1f);
			// Initiator stores a set of unlock and ending flags but leaves ACH5_01 at 0, and the
			// menu's ACH_01 icon is then at full alpha.
			new GameObject("Initiator").AddComponent<Initiator>();
			EngineHost.Frame();
			Assert.Equal(1, PlayerPrefs.GetInt("ACH4_04"));
			Assert.Equal(0, PlayerPrefs.GetInt("ACH5_01"));
			Assert.Equal(1, PlayerPrefs.GetInt("Chapter3_Ending2"));
			Assert.Equal(1f, menu.icons["ACH_01"].color.a);

			// After DeletePlayerPrefs, ACH5_01 and ACH0_04 read 1 and ACH0_01 reads 0.
			new GameObject("Deleter").AddComponent<DeletePlayerPrefs>();
			EngineHost.Frame();
			Assert.Equal(1, PlayerPrefs.GetInt("ACH5_01"));
			Assert.Equal(0, PlayerPrefs.GetInt("ACH0_01"));
			Assert.Equal(1, PlayerPrefs.GetInt("ACH0_04"));
		}
	}
}
