/*
 * Builds the main menu in code. Register adds a developer-mode prefab, a blank 256x256 logo
 * texture and the scene builder. Build creates the camera, title buttons, chapter strip, credits
 * and achievement panels and the shade, then wires them into the NavigationBridge and the
 * MainMenuTouchController. Every created object is kept in a public field, so At, SpriteOf, Hit
 * and TapAndWait can drive the menu by tapping world positions and running time. Build fills those
 * fields, so they only hold objects after the scene has loaded, for example through Open.
 */
using System.Linq;
using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// The MainMenu scene's objects as the scene holds them: the camera on the title view (y 150), the
	/// title buttons, chapter selection above it (y 2000) with five chapters 1000 apart, the credits and
	/// achievement panels below, the shade in front of the camera, and the Settings prefab it needs.
	/// One world unit is one screen pixel.
	/// </summary>
	public class MenuScene
	{
		/// <summary>
		/// Index i holds the scene number for chapter i+1. Build copies entries 0 to 4 into each
		/// ChapterSelection, so the array needs at least five entries.
		/// </summary>
		public static readonly int[] SceneOfChapter = { Settings.CHAPTER_ONE, Settings.CHAPTER_TWO, Settings.CHAPTER_THREE, Settings.CHAPTER_FOUR, Settings.CHAPTER_FIVE };

		public Camera camera;
		public NavigationBridge bridge;
		public GameObject gameCenter, googlePlay, iCloud, share, follow;
		public GameObject start, credits, achievement, back, chapterLeft, chapterRight, music, sfx, chapterParent;
		public GameObject creditsParent, creditsClose, achievementParent, achievementClose, shader;
		/// <summary>
		/// Filled by Build in chapter order, so index 0 is chapter 1.
		/// </summary>
		public GameObject[] chapters = new GameObject[5];
		public GameObject pages;
		/// <summary>
		/// AchievementPanel takes its loop count from this length, so resizing the array changes
		/// how many page buttons are made.
		/// </summary>
		public GameObject[] pageButtons = new GameObject[3];
		/// <summary>The achievement panel's icons, by achievement code.</summary>
		public readonly System.Collections.Generic.Dictionary<string, tk2dSprite> icons = new System.Collections.Generic.Dictionary<string, tk2dSprite>();

		/// <summary>
		/// The developer-mode object is a sprite with a 60x60 collider, so it can be tapped,
		/// aligned to the top-left.
		/// </summary>
		public static void RegisterDevModePrefab()
		{
			EngineHost.RegisterResource("Prefabs/DevMode", EngineHost.MakePrefab(() =>
			{
				var dev = new GameObject("DevMode");
				dev.AddComponent<tk2dSprite>();
				dev.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
				dev.AddComponent<DeveloperMode>();
				dev.AddComponent<UIAligner>().align = Align.TopLeft;
				return dev;
			}));
		}

		/// <summary>
		/// The dev-mode prefab and the logo are registered before the scene itself. The returned
		/// instance is the one whose fields Build fills.
		/// </summary>
		public static MenuScene Register()
		{
			var scene = new MenuScene();
			RegisterDevModePrefab();
			EngineHost.RegisterResource("Image/Logo", new Texture2D(256, 256) { name = "Logo" });
			EngineHost.RegisterScene("MainMenu", scene.Build);
			return scene;
		}

		/// <summary>
		/// The position is set after parenting, so x and y are world coordinates. z is copied from
		/// the parent, so children share its depth; with no parent z is 0. The collider is a square
		/// of side size.
		/// </summary>
		static GameObject Sprite(string name, float x, float y, string sprite = "", Transform parent = null, float size = 100f)
		{
			var go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.position = new Vector3(x, y, parent == null ? 0f : parent.position.z);
			go.AddComponent<tk2dSprite>().SetSprite(sprite);
			go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
			return go;
		}

		/// <summary>
		/// The same as Sprite with the default 100 collider, plus MainMenuButtonHandler so taps
		/// reach the menu handler.
		/// </summary>
		static GameObject Button(string name, float x, float y, string sprite = "", Transform parent = null)
		{
			GameObject go = Sprite(name, x, y, sprite, parent);
			go.AddComponent<MainMenuButtonHandler>();
			return go;
		}

		void Build()
		{
			var cam = new GameObject("Main Camera") { tag = "MainCamera" };
			cam.transform.position = new Vector3(0, 150, -10);
			camera = cam.AddComponent<Camera>();
			// An orthographic size of 384 shows 768 units vertically. At one unit per pixel that
			// is a 768-pixel-high view centred on y 150.
			camera.orthographicSize = 384;
			cam.AddComponent<tk2dCamera>();
			new GameObject("FingerGestures").AddComponent<FingerGestures>();

			var ui = new GameObject("UI") { tag = "UI" };
			bridge = ui.AddComponent<NavigationBridge>();

			start = Button("Start", 0, 100);
			credits = Button("Credits", -300, 0);
			achievement = Button("Achievement", -300, 300);
			gameCenter = Button("GameCenter", 300, 300, "GameCenterBtn_Over");
			googlePlay = Button("GooglePlay", 300, 420, "GooglePlayBtn_Over");
			iCloud = Sprite("iCloud", 420, 420, "iCloudBtn");
			iCloud.AddComponent<iCloudInteraction>();
			share = Sprite("Share", 420, 300, "ShareBtn");
			share.AddComponent<ShareScript>();
			follow = Sprite("Follow", 420, 180, "FollowBtn");
			follow.AddComponent<ShareScriptTaltevio>();
			var cloud = new GameObject("iCloud Manager");
			cloud.AddComponent<iCloudManager>();
			cloud.AddComponent<iCloudSystem>();
			// Music and Sfx sit at y 450, near the top edge of the view (150 + 384 = 534).
			music = Button("Music", -400, 450, "BgmBtn_On");
			sfx = Button("Sfx", -250, 450, "SndBtn_On");
			// Back and the arrows are at chapter height: the arrows at y 2000 beside the first
			// chapter, and Back 300 above it.
			back = Button("Back", -450, 2300);
			chapterLeft = Button("ChapterLeft", -450, 2000);
			chapterRight = Button("ChapterRight", 450, 2000);
			// Only the two arrows get a transmitter pointing at the bridge. The other objects
			// reach the bridge through the fields set further down.
			foreach (GameObject arrow in new[] { chapterLeft, chapterRight })
				arrow.AddComponent<NavigationBridgeTransmitter>().bridge = bridge;

			chapterParent = new GameObject("Chapters");
			chapterParent.transform.position = new Vector3(0, 2000, 0);
			// This local shadows the icons field. It holds one Transform per chapter's icon group,
			// while the field maps achievement codes to panel sprites and is filled in
			// AchievementPanel.
			var icons = new Transform[5];
			for (int i = 0; i < 5; i++)
			{
				int number = i + 1;
				// Chapters are placed in world space at x = i*1000 with a 300 collider. For
				// example, i=2 gives Chapter3 at (2000, 2000) with sprite Menu_Photo_Chapter_3.
				chapters[i] = Sprite("Chapter" + number, i * 1000, 2000, "Menu_Photo_Chapter_" + number, chapterParent.transform, 300);
				var chapter = chapters[i].AddComponent<ChapterSelection>();
				chapter.chapterNumber = number;
				chapter.sceneNumber = SceneOfChapter[i];
				// Only chapter 1 starts unlocked.
				chapter.chapterUnlocked = number == 1;
				icons[i] = new GameObject("Achievements" + number).transform;
				icons[i].parent = chapterParent.transform;
				icons[i].position = new Vector3(i * 1000, 1750, 0);
				for (int k = 0; k < 2; k++)
					Sprite("Icon" + k, i * 1000 - 100 + 200 * k, 1750, "Achievement_Icons", icons[i], 50).transform.localScale = number == 1 ? Vector3.one : Vector3.zero;
			}

			creditsParent = new GameObject("CreditsPanel");
			// Both panels start at y -650, below the title view, and at z -9.5, between the camera
			// at -10 and the objects at z 0.
			creditsParent.transform.position = new Vector3(0, -650, -9.5f);
			// Positions are in world space, so CreditsClose at y -450 is 200 above its panel's
			// origin.
			creditsClose = Button("CreditsClose", 300, -450, "Menu_Board_CloseBtn", creditsParent.transform);
			achievementParent = new GameObject("AchievementPanel");
			achievementParent.transform.position = new Vector3(0, -650, -9.5f);
			achievementClose = Button("AchievementClose", 300, -450, "Menu_Board_CloseBtn", achievementParent.transform);
			// Must follow the creation of achievementParent, which it parents the pages and page
			// buttons to.
			AchievementPanel();

			shader = Sprite("Shade", 0, 150, "Shade", cam.transform, 5000);
			// As a child of the camera the shade moves with it. The local z of 1 puts it at world
			// z -9, behind the panels at -9.5 and in front of z 0 objects. The 5000 collider spans
			// the whole view.
			shader.transform.localPosition = new Vector3(0, 0, 1);

			// The bridge receives the per-chapter icon groups (the local icons) as
			// chapterAchievement1 to 5, not the panel's achievement sprites.
			bridge.start = start;
			bridge.credits = credits;
			bridge.achievement = achievement;
			bridge.gameCenterButton = gameCenter;
			bridge.googlePlayButton = googlePlay;
			bridge.back = back;
			bridge.chapterLeft = chapterLeft;
			bridge.chapterRight = chapterRight;
			bridge._music = music;
			bridge._sfx = sfx;
			bridge.chapterParent = chapterParent;
			bridge.chapterAchievement1 = icons[0];
			bridge.chapterAchievement2 = icons[1];
			bridge.chapterAchievement3 = icons[2];
			bridge.chapterAchievement4 = icons[3];
			bridge.chapterAchievement5 = icons[4];
			bridge.creditsParent = creditsParent;
			bridge.creditsCloseButton = creditsClose;
			bridge.achievementParent = achievementParent;
			bridge.achievementCloseButton = achievementClose;
			bridge.shader = shader;

			var touch = new GameObject("TouchController").AddComponent<MainMenuTouchController>();
			// The touch controller is given the UI object rather than the bridge component.
			touch.navigation = ui;
			touch.chapter1 = chapters[0];
			touch.chapter2 = chapters[1];
			touch.chapter3 = chapters[2];
			touch.chapter4 = chapters[3];
			touch.chapter5 = chapters[4];
			touch.leftArrow = chapterLeft;
			touch.rightArrow = chapterRight;

			new GameObject("RateScript").AddComponent<RateScript>();
			new GameObject("BGM").AddComponent<AutoplayBGM>();
		}

		/// <summary>
		/// The achievement panel: pages of icons side by side in a container 600 wide each, and a button
		/// for each page (named by its number) that slides the container to it.
		/// </summary>
		void AchievementPanel()
		{
			new GameObject("AchievementScroller").AddComponent<MainMenuAchievementScroller>();
			pages = new GameObject("AchievementPages");
			// Passing false keeps the zero local position, so the pages sit at the panel's origin
			// (0, -650).
			pages.transform.SetParent(achievementParent.transform, false);
			string[] codes = { "ACH0_01", "ACH0_04", "ACH_01", "ACH_02", "ACH_03", "ACH2_03" };
			for (int i = 0; i < codes.Length; i++)
			{
				var icon = new GameObject("Icon_" + codes[i]);
				icon.transform.SetParent(pages.transform, false);
				// Two icons per 600-wide page, 100 apart. For example, i=3 gives page 1, second
				// slot, at x 700, and i=5 gives x 1300.
				icon.transform.localPosition = new Vector3(i / 2 * 600 + i % 2 * 100, 0, 0);
				// A repeated code would overwrite the earlier entry in the dictionary.
				icons[codes[i]] = icon.AddComponent<tk2dSprite>();
				icon.AddComponent<AchievementIconUpdater>().achievementCode = codes[i];
			}
			for (int page = 0; page < pageButtons.Length; page++)
			{
				// The buttons are named 0, 1 and 2, at x -100, 0 and 100 and world y -850, which
				// is 200 below the panel.
				pageButtons[page] = Sprite(page.ToString(), -100 + page * 100, -850, "Page", achievementParent.transform, 50);
				var item = pageButtons[page].AddComponent<MainMenuAchievementScrollerItem>();
				item.container = pages;
				// Page p sets its focus point to -600p, the offset that brings that page's icons
				// to the container's origin. Page 2 gives -1200.
				item.localFocusPoint = -600 * page;
			}
		}

		public static Vector2 At(GameObject go) { return go.transform.position; }
		public static string SpriteOf(GameObject go) { return go.GetComponent<tk2dSprite>().CurrentSprite.name; }
		/// <summary>
		/// Casts a zero-length ray at the object's position and returns the object whose collider
		/// is hit there, which is not always go. Where no collider lies, collider is null and
		/// reading gameObject throws.
		/// </summary>
		public static GameObject Hit(GameObject go) { return Physics2D.Raycast(At(go), Vector2.zero).collider.gameObject; }
		/// <summary>
		/// Looked up again on every read. It is null when no Settings object exists.
		/// </summary>
		public static Settings Settings { get { return Object.FindObjectOfType<Settings>(); } }

		/// <summary>Loads the menu and waits out its opening fade.</summary>
		public void Open()
		{
			EngineHost.LoadLevel("MainMenu");
			EngineHost.RunSeconds(1.2f);
		}

		public void TapAndWait(GameObject go, float seconds = 1.1f)
		{
			// The tap lands on the world position, so whatever collider is there takes it. Time is
			// then run for the given seconds, 1.1 by default.
			EngineHost.Tap(At(go));
			EngineHost.RunSeconds(seconds);
		}
	}
}
