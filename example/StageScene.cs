using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// What every stage holds: the camera with its tracker and borders, the walk area, the StageMaster
	/// with the scene script, MasterScript and UIHandler, characters with their story and emoticon
	/// bubbles, and floor buttons. The Settings object comes from the menu, as in the game.
	/// </summary>
	public class StageScene
	{
		public const string WalkSound = "WalkSound";
		public Camera camera;
		public GameObject walkArea, stageMaster, chickyButton, creamButton;
		public OptionMenu pauseButton;
		public GameObject optionsPanel, resume, quit, music, sound, shade;

		/// <summary>Boots the game to the menu, so the menu makes the Settings object, then registers the stage.</summary>
		public static void Boot()
		{
			Art.Register();
			MenuScene.Register();
			EngineHost.LoadLevel("MainMenu");
			EngineHost.Frame();
		}

		public void Camera(float x, float y, float left = -300f, float right = 300f)
		{
			var cam = new GameObject("Main Camera") { tag = "MainCamera" };
			cam.transform.position = new Vector3(x, y, -10);
			camera = cam.AddComponent<Camera>();
			camera.orthographicSize = 384;
			cam.AddComponent<tk2dCamera>();
			cam.AddComponent<CameraTracker>();
			new GameObject("LeftBorder") { tag = "CameraBorder" }.transform.position = new Vector3(left, 0, 0);
			new GameObject("RightBorder") { tag = "CameraBorder" }.transform.position = new Vector3(right, 0, 0);
			new GameObject("FingerGestures").AddComponent<FingerGestures>();
		}

		/// <summary>
		/// The pause button in the camera's corner (Camera/OptionMenu/OptionButton) and its panel, which
		/// rests above the view, with Resume, Quit and the music and sound buttons; the shade in front.
		/// The panel goes with the camera at the depth a puzzle lifts the pause button to, in front of the
		/// input blocker and any puzzle; its collider, on while paused, covers the view as the menu's shader does.
		/// </summary>
		public void PauseMenu()
		{
			GameObject holder = Art.Child(camera.gameObject, "OptionMenu", new Vector3(0, 0, 2));
			GameObject button = Art.Child(holder, "OptionButton", new Vector3(450, 330, 0));
			button.AddComponent<tk2dSprite>().SortingOrder = 3;
			button.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
			pauseButton = button.AddComponent<OptionMenu>();
			shade = Art.Child(camera.gameObject, "PauseShade", new Vector3(0, 0, 5));
			shade.AddComponent<tk2dSprite>().color = Color.clear;
			optionsPanel = Art.Child(camera.gameObject, "OptionsPanel", new Vector3(0, 800 - camera.transform.position.y, -8));
			optionsPanel.AddComponent<BoxCollider2D>().size = new Vector2(2048, 1536);
			optionsPanel.GetComponent<BoxCollider2D>().enabled = false;
			resume = PanelButton("Resume", -150, 50, "ResumeBtn_Up");
			quit = PanelButton("Quit", 150, 50, "QuitBtn_Up");
			music = PanelButton("Music", -150, -80, "BgmBtn_On");
			sound = PanelButton("Sound", 150, -80, "SndBtn_On");
			pauseButton.optionsParent = optionsPanel;
			pauseButton.closeButton = resume;
			pauseButton.quitButton = quit;
			pauseButton.bgmButton = music;
			pauseButton.sfxButton = sound;
			pauseButton.shader = shade;
		}

		GameObject PanelButton(string name, float x, float y, string sprite)
		{
			GameObject go = Art.Child(optionsPanel, name, new Vector3(x, y, -1));
			go.AddComponent<tk2dSprite>().SetSprite(sprite);
			go.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
			go.AddComponent<OptionMenuCloser>().optionButtonObj = pauseButton.gameObject;
			return go;
		}

		public void WalkArea(float y)
		{
			walkArea = new GameObject("WalkArea");
			walkArea.transform.position = new Vector3(0, y, 5);
			walkArea.AddComponent<BoxCollider2D>().size = new Vector2(2000, 300);
			walkArea.AddComponent<MovementCoordinates>().tapPopup = Resources.Load("Prefabs/TapPopup");
		}

		/// <summary>A character with its walk clips, bubbles and sound; the scene's own clips come after.</summary>
		public static GameObject Character(string name, string tag, float x, float y, float speed, string[] storyClips, params string[] clips)
		{
			var go = new GameObject(name) { tag = tag };
			go.transform.position = new Vector3(x, y, 0);
			Art.Animated(go, clips);
			var movement = go.AddComponent<Movement>();
			movement.speed = speed;
			movement.walkSFX = new AudioClip(name + WalkSound);
			GameObject story = Art.Child(go, "StoryBubble", new Vector3(0, 80, -1));
			story.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			Art.Animated(Art.Child(story, "Story", Vector3.zero), storyClips);
			GameObject emoticon = Art.Child(go, "EmoticonBubble", new Vector3(0, 80, -1));
			emoticon.transform.localScale = Vector3.zero;
			Art.Animated(Art.Child(emoticon, "Emoticon", Vector3.zero), "E_NeedWorm/10", "E_NeedEnergy/10");
			return go;
		}

		public static HitButton Button(string name, string floorTag, float x, float y, bool condition = true)
		{
			var go = new GameObject(name) { tag = floorTag };
			go.transform.position = new Vector3(x, y, 0);
			go.AddComponent<tk2dSprite>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
			var button = go.AddComponent<HitButton>();
			button.condition = condition;
			return button;
		}

		/// <summary>A scene object at x, y: an animated sprite with the clips given, else a plain sprite.</summary>
		public static GameObject Thing(string name, float x, float y, params string[] clips)
		{
			var go = new GameObject(name);
			go.transform.position = new Vector3(x, y, 0);
			if (clips.Length > 0) Art.Animated(go, clips); else go.AddComponent<tk2dSprite>();
			return go;
		}

		/// <summary>The UI under the camera with each character's button, and the switcher they work.</summary>
		public void CharacterUI()
		{
			GameObject ui = Art.Child(camera.gameObject, "UI", new Vector3(0, 300, 1));
			ui.tag = "UI";
			chickyButton = UIButton(ui, "Chicky", -450);
			creamButton = UIButton(ui, "Cream", -350);
			new GameObject("CharacterSwitcher").AddComponent<CharacterSwitcher>();
		}

		/// <summary>A character button of the UI (its name is the character's).</summary>
		public static GameObject UIButton(GameObject parent, string name, float x)
		{
			GameObject button = Art.Child(parent, name, new Vector3(x, 0, 0));
			button.AddComponent<tk2dSprite>();
			button.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
			button.AddComponent<UITransmitter>();
			return button;
		}

		/// <summary>The StageMaster: the scene script first, as its Awake must run before MasterScript's.</summary>
		public T Master<T>() where T : InteractionBase
		{
			stageMaster = new GameObject("StageMaster") { tag = "StageMaster" };
			T scene = stageMaster.AddComponent<T>();
			stageMaster.AddComponent<MasterScript>();
			stageMaster.AddComponent<UIHandler>();
			return scene;
		}

		public static Vector2 At(Component c) { return c.transform.position; }
		public static GameObject Hit(Vector2 p) { return Physics2D.Raycast(p, Vector2.zero).collider.gameObject; }
		public static bool Shown(HitButton b) { return b.GetComponent<Collider2D>().enabled; }
	}
}
