using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// Scene8, the farm road: the sisters come up through the manhole beside the farmer pumping the
	/// truck's tyre; the truck with its latches and cage, the birdhouse, the bluebird, the toolbox and
	/// the ending cutscene. The key puzzle (Puzzle6) is loaded beside it.
	/// </summary>
	public class Scene8Scene : StageScene
	{
		public GameObject chicky, cream;
		public Scene8 scene;
		public static Puzzle6Scene KeyPuzzle;

		public static Scene8Scene Register()
		{
			var s = new Scene8Scene();
			EngineHost.RegisterScene("Scene8", s.Build);
			KeyPuzzle = Puzzle6Scene.Register();
			return s;
		}

		static GameObject Movie(string name, float x, params string[] sequences)
		{
			GameObject go = Thing(name, x, -100);
			Art.Movie(go, 30, GAFWrapMode.Once, 30, sequences);
			return go;
		}

		void Build()
		{
			Camera(300, 0, -120, 1665);
			PauseMenu();
			chicky = Character("Chicky", "Player", 150, -150, 100, new[] { "S8_CageUnlocked/6" }, "Idle/4//loop", "Walk/4//loop",
				"SitDown/3", "StandUp/3", "EnterChapter5/6/2", "TurnLeft/3", "UnderTruckUnplug/6/1:0,2:1,4:2", "UnderTruckUnplugSuccess/4");
			cream = Character("Cream", "InactivePlayer", 120, -150, 100, new string[0], "Idle/4//loop", "Walk/4//loop",
				"SitDown/3", "StandUp/3", "EnterChapter5/6/2,4");
			cream.AddComponent<LookAtActiveChar>();
			WalkArea(-150);
			CharacterUI();
			Thing("GrayShader", 0, 0).tag = "ToBeChanged";
			var buttons = new GameObject[13];
			for (int i = 1; i <= 12; i++) buttons[i] = Button("1F_S8B" + i, "FirstFloorButton", 100 * i, -60, false).gameObject;
			buttons[2].transform.position = new Vector3(560, -100, 0);

			scene = Master<Scene8>();
			stageMaster.AddComponent<PuzzleCameraChanger>();
			for (int i = 1; i <= 12; i++) typeof(Scene8).GetField("_button" + i).SetValue(scene, buttons[i]);
			foreach (string part in new[] { "disableWhenPuzzle1", "disableWhenPuzzle2", "disableWhenPuzzle3" })
			{
				GameObject go = Thing(part, 800, -100);
				go.AddComponent<BoxCollider2D>();
				typeof(Scene8).GetField(part).SetValue(scene, go);
			}
			scene.disableWhenPuzzle4 = Thing("DisableWhenPuzzle4", 800, -100);
			scene.chickySub = Thing("ChickySub", 150, -150, "Idle/4");
			scene.chickySub2 = Thing("ChickySub2", 150, -150, "Idle/4");
			scene.chickySub3 = Thing("ChickySub3", 150, -150, "Idle/4");
			scene.chickyStorySub = Movie("ChickyStorySub", 150).GetComponent<GAFMovieClip>();
			scene.storySubMask = Thing("StorySubMask", 150, 0);
			scene.truckInputBlocker = Thing("TruckInputBlocker", 900, -100);
			scene.truckInputBlocker.AddComponent<BoxCollider2D>().enabled = false;
			scene.truckHead = Thing("TruckHead", 1000, -80);
			scene.truckFrontTyre = Thing("TruckFrontTyre", 1000, -150, "S8_TruckTyrePump/6/3");
			scene.truckBackTyre = Thing("TruckBackTyre", 1300, -150);
			scene.truckSide = Thing("TruckSide", 1150, -100);
			scene.truckBackdoor = Thing("TruckBackdoor", 1400, -100, "S8_TruckDoorOpen/4");
			scene.truckLatch = Thing("TruckLatch", 1400, -100);
			scene.truckBackload = Thing("TruckBackload", 1300, -60);
			scene.manhole = Thing("Manhole", 130, -170);
			scene.manhole.renderer.enabled = false;
			scene.bluebird = Thing("Bluebird", 600, 100, "S8_BirdIdle/4//loop");
			scene.bluebirdSub = Thing("BluebirdSub", 600, 100, "S8_BirdIdle/4");
			scene.birdhouse = Thing("Birdhouse", 500, 0);
			scene.birdhouseGAF = Movie("BirdhouseGAF", 500);
			scene.farmer = Movie("Farmer", 620, "PumpLoop", "PumpLoop_noKey", "NoticeGasLeaking", "CheckTyre", "ThinkingLoop",
				"PlugIn", "GetPumper", "WalkToBehindTruck", "WalkToBehindTruck_noKey", "FeedCowLoop", "FeedCowLoop_noKey", "GetHay",
				"GetHay_noKey", "NoticeGasLeaking2", "PreparePlugIn", "WalkToHeadTruck", "WalkToHeadTruck_noKey");
			scene.farmerSub = Movie("FarmerSub", 900);
			scene.farmerReceiver = Thing("FarmerReceiver", 620, -100);
			scene.farmerReceiver.AddComponent<S8Pump>();
			scene.farmerBehindTruckReceiver = new GameObject("FarmerBehindTruckReceiver");
			scene.airLeak = Thing("AirLeak", 1000, -150, "S8_TyreAirLeak/4");
			scene.tube = Movie("Tube", 580, "PumpLoop", "Unplug", "PickUp", "PlugIn", "GetPumper");
			scene.pumpSubR = Thing("PumpSubR", 950, -150);
			scene.pumpSubL = Thing("PumpSubL", 950, -150);
			scene.toolbox = Thing("Toolbox", 300, -150);
			scene.toolboxIconParent = new GameObject("ToolboxIcons");
			scene.toolIcon = Thing("ToolIcon", 0, 0);
			scene.endingCutscene = Movie("EndingCutscene", 3000).GetComponent<GAFMovieClip>();
			scene.cutsceneCollider = Thing("CutsceneCollider", 3000, 0).AddComponent<BoxCollider2D>();
			scene.cutsceneCollider.enabled = false;
		}
	}

	/// <summary>
	/// Puzzle6, the key: pushed along a slot between walls (their precise shapes while a finger is
	/// down, looser ones otherwise) to the success point, flipped to fit; Cream's warnings come from
	/// the farmer's side. Loaded beside Scene8.
	/// </summary>
	public class Puzzle6Scene : PuzzleScene
	{
		public Puzzle6 puzzle;
		public GameObject key, successPoint, flip, reset, quit, skip, lowWall;

		public static Puzzle6Scene Register()
		{
			var s = new Puzzle6Scene();
			EngineHost.RegisterScene("Puzzle6", s.Build);
			return s;
		}

		static void Walls(GameObject parent, float margin, bool enabled)
		{
			foreach (float y in new[] { 60f, -40f })
			{
				GameObject wall = Art.Child(parent, (y > 0 ? "Top" : "Bottom") + "Collider", new Vector3(0, y + (y > 0 ? margin : -margin), -1));
				wall.AddComponent<BoxCollider2D>().size = new Vector2(600, 20);
				wall.GetComponent<BoxCollider2D>().enabled = enabled;
			}
		}

		void Build()
		{
			Root("Puzzle6", "PuzzleContainer");
			GameObject script = Art.Child(root, "PuzzleScript", Vector3.zero);
			script.tag = "PuzzleScript";
			puzzle = script.AddComponent<Puzzle6>();
			puzzle.main = root;
			GameObject precise = Art.Child(root, "PreciseColliders", Vector3.zero);
			Walls(precise, 0, false);
			lowWall = precise.transform.Find("BottomCollider").gameObject;
			GameObject friendly = Art.Child(root, "FriendlyColliders", Vector3.zero);
			Walls(friendly, 5, true);
			successPoint = Art.Child(root, "SuccessPoint", new Vector3(250, -2, -1));
			successPoint.AddComponent<BoxCollider2D>().size = new Vector2(20, 60);
			key = Art.Child(root, "Key", new Vector3(-106, -2, -1));
			key.AddComponent<tk2dSprite>();
			key.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-40, -5), new Vector2(40, -5), new Vector2(40, 35), new Vector2(-40, 35) };
			key.AddComponent<Rigidbody2D>().mass = 0.0002f;
			var behavior = key.AddComponent<P6KeyBehavior>();
			behavior.cam = camera;
			behavior.successPoint = successPoint;
			GameObject grip = Art.Child(key, "Grip", Vector3.zero);
			behavior.keyCollider = grip.AddComponent<BoxCollider2D>();
			behavior.keyCollider.size = new Vector2(100, 40);
			var handler = grip.AddComponent<P6KeyColliderHandler>();
			handler.key = key;
			handler.preciseColliders = precise;
			handler.friendlyColliders = friendly;
			var touch = script.AddComponent<P6TouchController>();
			touch.key = key;
			touch.preciseColliders = precise;
			touch.friendlyColliders = friendly;
			handler.touchCont = touch;
			puzzle.key = key;
			GameObject warning = Art.Child(root, "CreamWarning", new Vector3(-300, 200, 0));
			Art.Movie(warning, 100, GAFWrapMode.Once, 214, "pumping", "finish pump", "walking", "must leave");
			puzzle.creamWarning = warning;
			puzzle.bubbleOutline = Art.Child(warning, "Outline", Vector3.zero);
			puzzle.mask1 = Art.Child(warning, "Mask1", Vector3.zero);
			puzzle.mask2 = Art.Child(warning, "Mask2", Vector3.zero);
			flip = Button("Flip", 6, 150, -330);
			reset = Button("Reset", 6, -300, -330);
			quit = Button("Quit", 6, -150, -330);
			skip = MaskedSkip(6, 0, -330);
		}
	}
}
