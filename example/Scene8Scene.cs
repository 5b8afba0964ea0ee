/*
 * Builds the farm road scene and its key puzzle, registering Scene8's Build and Puzzle6's Build
 * with EngineHost. Scene8's Build creates Chicky as the player and Cream as the inactive one, and
 * places twelve buttons from a table. It then creates the Scene8 master, which gets the buttons
 * and disable-when-puzzle objects by reflection and every other piece through its fields.
 * Puzzle6's Build makes two sets of slot walls, the key with its physics and grip collider, the
 * success point, the warning movie and the buttons, then links them into Puzzle6, the key's
 * handlers and the touch controller.
 */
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

		/// <summary>
		/// Places the object at y -100 and makes it a once-through movie with the given sequences.
		/// Callers that need the GAFMovieClip fetch it from the returned object.
		/// </summary>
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
			// Unlike in Scene7, Chicky is the player here and Cream the inactive one. Chicky is
			// the only character built with a non-empty list in the sixth argument, holding
			// "S8_CageUnlocked/6".
			chicky = Character("Chicky", "Player", 150, -150, 100, new[] { "S8_CageUnlocked/6" }, "Idle/4//loop", "Walk/4//loop",
				"SitDown/3", "StandUp/3", "EnterChapter5/6/2", "TurnLeft/3", "TurnRight/3", "UnderTruckUnplug/6/1:0,2:1,4:2",
				"UnderTruckUnplugSuccess/4", "BehindTruckClimbUp/4", "BehindTruckClimbDown/4", "BehindTruckCannotReach/5/2",
				"BehindTruckTryJump/5/2", "BehindTruckUseTool/6/2", "BehindTruckKeepTool/3", "BehindTruckJumpOnTruck/6/3",
				"BirdhouseDoNothing/12/1:0,2:1,3:2,4:4,5:5,6:6,8:3", "BirdhouseClimb/10/1:0,2:1,3:2,4:3,5:4,6:5",
				"BirdhouseUseRod/12/1:0,2:1,3:2,4:3,6:5,8:4", "BirdhouseCannotReach/10/1:0,2:1,3:2,4:3,5:4", "BirdhouseClimbDown/6/2,4");
			cream = Character("Cream", "InactivePlayer", 130, -150, 100, new string[0], "Idle/4//loop", "Walk/4//loop",
				"SitDown/3", "StandUp/3", "EnterChapter5/6/2,4", "TurnRight/3", "BehindTruckBeingClimbedUp/4",
				"BehindTruckBeingClimbedDown/4", "BehindTruckLookFront/3", "BehindTruckLookUp/3",
				"BirdhouseDoNothing/10/1:0,2:1,3:2,4:3,5:4,6:5,7:6", "BirdhouseClimb/8/1:0,2:1,3:2,4:3",
				"BirdhouseClimbDown/10/1:0,2:1,3:2,4:3,5:4,6:5", "BirdhouseLookAtBirdhouse/10/1:0,2:1,3:2,4:3,5:4,6:5",
				"BirdhouseLookAtBirdhouse2/5/1", "BirdhouseShake/6/2", "BirdhouseStopLooking/4", "StealKey1/6", "StealKey2/6");
			cream.AddComponent<LookAtActiveChar>();
			WalkArea(-150);
			CharacterUI();
			Thing("GrayShader", 0, 0).tag = "ToBeChanged";
			// Birdhouse 1, tube 2, latch 3, climb up 4 and down 5, jump 6, toolbox 7, lockpick 8, shake 9,
			// stop 10, steal 11, unlock 12; 1, 3, 4 and 7 are offered from the start. Only climbing down
			// walks to its button, so it stands where Chicky climbs.
			var at = new[] { Vector2.zero, new Vector2(400, -60), new Vector2(560, -100), new Vector2(740, 20), new Vector2(760, -60),
				new Vector2(765, 90), new Vector2(840, 20), new Vector2(680, 90), new Vector2(900, 90), new Vector2(330, 20),
				new Vector2(470, 20), new Vector2(600, 20), new Vector2(900, 20) };
			// Index 0 of at is a placeholder so that at[i] and buttons[i] line up with button
			// number i. buttons[0] stays null, and only buttons 1 to 12 reach the master.
			var buttons = new GameObject[13];
			for (int i = 1; i <= 12; i++) buttons[i] = Button("1F_S8B" + i, "FirstFloorButton", at[i].x, at[i].y, i == 1 || i == 3 || i == 4 || i == 7).gameObject;
			// Climbing on Cream is Chicky's: bound to Chicky, and offered left of the truck's underside, not
			// to Chicky held under it.
			buttons[4].GetComponent<HitButton>().rightRange = 60;
			buttons[4].GetComponent<HitButton>().manualUpdate = true;
			buttons[4].AddComponent<HitButtonManualUpdate>()._allowedTarget = chicky;

			scene = Master<Scene8>();
			stageMaster.AddComponent<PuzzleCameraChanger>();
			// Each button is written into the master field "_button" + i by reflection, so Scene8
			// must have public fields _button1 through _button12.
			for (int i = 1; i <= 12; i++) typeof(Scene8).GetField("_button" + i).SetValue(scene, buttons[i]);
			// Each name serves both as the object's name and as the Scene8 field it is written to.
			// These three get a default BoxCollider2D, while disableWhenPuzzle4 below is assigned
			// directly and has none.
			foreach (string part in new[] { "disableWhenPuzzle1", "disableWhenPuzzle2", "disableWhenPuzzle3" })
			{
				GameObject go = Thing(part, 800, -100);
				go.AddComponent<BoxCollider2D>();
				typeof(Scene8).GetField(part).SetValue(scene, go);
			}
			scene.disableWhenPuzzle4 = Thing("DisableWhenPuzzle4", 800, -100);
			scene.chickySub = Thing("ChickySub", 868, -150, "BehindTruckPuzzleFail/6/2");
			scene.chickySub2 = Thing("ChickySub2", 425, -150, "BirdhouseCannotReachForSub/6/1:0,2:1,3:2");
			scene.chickySub3 = Thing("ChickySub3", 425, -150, "ContinueUseRod/5", "BirdhouseFightLoop/4/2/loop", "BirdhouseGotKey/8/2,4,6");
			// The three Chicky substitutes start hidden. The first stands behind the truck at x
			// 868, and the other two near the birdhouse at x 425.
			foreach (GameObject sub in new[] { scene.chickySub, scene.chickySub2, scene.chickySub3 }) sub.renderer.enabled = false;
			scene.chickyStorySub = Movie("ChickyStorySub", 150, "Unlock1", "Unlock1_2", "Unlock2", "Unlock2_2", "AlreadyUsed2", "AlreadyUsed3",
				"Fail_Stick1", "Fail_Stick2", "Fail_Stick3", "Fail_Hammer1", "Fail_Hammer2", "Fail_Hammer3",
				"Fail_Wrench1", "Fail_Wrench2", "Fail_Wrench3").GetComponent<GAFMovieClip>();
			scene.storySubMask = Thing("StorySubMask", 150, 0);
			scene.truckInputBlocker = Thing("TruckInputBlocker", 900, -100);
			scene.truckInputBlocker.AddComponent<BoxCollider2D>().enabled = false;
			scene.truckHead = Thing("TruckHead", 1000, -80);
			scene.truckFrontTyre = Thing("TruckFrontTyre", 1000, -150, "S8_TruckTyrePump/6/3");
			scene.truckBackTyre = Thing("TruckBackTyre", 1300, -150);
			scene.truckSide = Thing("TruckSide", 1150, -100);
			scene.truckBackdoor = Thing("TruckBackdoor", 1400, -100, "S8_TruckDoorUnlocked/4");
			scene.truckLatch = Thing("TruckLatch", 1400, -100);
			scene.truckBackload = Thing("TruckBackload", 1300, -60);
			scene.manhole = Thing("Manhole", 130, -170);
			scene.manhole.renderer.enabled = false;
			scene.bluebird = Thing("Bluebird", 400, 100, "S8_BirdIdle/4//loop", "S8_BluebirdStealKey/6", "S8_BluebirdStealKey2/6", "S8_BluebirdFlyAway/6");
			scene.bluebirdSub = Thing("BluebirdSub", 400, 100, "S8_BluebirdDropKey/6");
			scene.birdhouse = Thing("Birdhouse", 400, 0);
			scene.birdhouseGAF = Movie("BirdhouseGAF", 400, "BirdHouse_Incomplete_shake", "BirdHouse_Complete_shake");
			scene.farmer = Movie("Farmer", 620, "PumpLoop", "PumpLoop_noKey", "NoticeGasLeaking", "NoticeGasLeaking_noKey", "CheckTyre",
				"CheckTyre_noKey", "ThinkingLoop", "ThinkingLoop_noKey", "PlugIn", "PlugIn_noKey", "GetPumper", "GetPumper_noKey",
				"PreparePlugIn", "PreparePlugIn_noKey");
			// Behind the truck the farmer is played by the substitute, whose walk lasts 200 frames.
			scene.farmerSub = Thing("FarmerSub", 2550, -100);
			// Unlike the helper's movies, the substitute's movie is made with 120 and 200 and
			// keeps its own object. It stands at x 2550, past the truck's backdoor at 1400.
			Art.Movie(scene.farmerSub, 120, GAFWrapMode.Once, 200, "WalkToBehindTruck", "WalkToBehindTruck_noKey", "GetHay", "GetHay_noKey",
				"FeedCowLoop", "FeedCowLoop_noKey", "NoticeGasLeaking2", "NoticeGasLeaking2_noKey", "WalkToHeadTruck", "WalkToHeadTruck_noKey");
			scene.farmerReceiver = Thing("FarmerReceiver", 620, -100);
			// The two receivers stand by the farmer: S8Pump at 620, where the farmer movie is, and
			// S8Farmer at 600 with the sound name "S8_FarmerNoticeGasLeak2".
			scene.farmerReceiver.AddComponent<S8Pump>();
			scene.farmerBehindTruckReceiver = Thing("FarmerBehindTruckReceiver", 600, -100);
			scene.farmerBehindTruckReceiver.AddComponent<S8Farmer>()._audioClipName = "S8_FarmerNoticeGasLeak2";
			scene.airLeak = Thing("AirLeak", 1000, -150, "S8_TyreAirLeak/4");
			scene.tube = Movie("Tube", 580, "PumpLoop", "Unplug", "PickUp", "PlugIn", "GetPumper");
			scene.pumpSubR = Thing("PumpSubR", 950, -150);
			scene.pumpSubL = Thing("PumpSubL", 950, -150);
			// Toolbox writes into scene's fields, so it must run after Master<Scene8> has set
			// scene.
			Toolbox();
			scene.endingCutscene = Movie("EndingCutscene", 3000).GetComponent<GAFMovieClip>();
			// The cutscene collider covers 1024 by 768 at the cutscene's x 3000 and starts
			// disabled, with ClickToContinue on the same object.
			scene.cutsceneCollider = Thing("CutsceneCollider", 3000, 0).AddComponent<BoxCollider2D>();
			scene.cutsceneCollider.size = new Vector2(1024, 768);
			scene.cutsceneCollider.enabled = false;
			scene.cutsceneCollider.gameObject.AddComponent<ClickToContinue>();
		}

		/// <summary>
		/// The toolbox hangs in the camera's plane, before the input blocker, since the tap that opens it
		/// leaves input blocked: its tools, each naming its icon, and OK, which closes it.
		/// </summary>
		void Toolbox()
		{
			scene.toolbox = Art.Child(camera.gameObject, "Toolbox", Vector3.zero);
			scene.toolbox.AddComponent<tk2dSprite>();
			// The toolbox starts at a thousandth of its size and the icon parent at zero scale, so
			// neither shows until scaled up.
			scene.toolbox.transform.localScale = Vector3.one * 0.001f;
			scene.toolboxIconParent = Art.Child(camera.gameObject, "ToolboxIcons", new Vector3(-250, 300, 1));
			scene.toolboxIconParent.transform.localScale = Vector3.zero;
			scene.toolIcon = Art.Child(scene.toolboxIconParent, "ToolIcon", Vector3.zero);
			scene.toolIcon.AddComponent<tk2dSprite>();
			string[] tools = { "OK", "Top", "Btm", "Bar", "Hammer", "Wrench" };
			// Tools step 100 apart from x -250: OK at -250, Top at -150, Btm at -50, Bar at 50,
			// Hammer at 150 and Wrench at 250. Each sprite is chosen by the tool's own name.
			for (int type = 0; type < tools.Length; type++)
			{
				GameObject tool = Art.Child(scene.toolbox, tools[type], new Vector3(100 * type - 250, 0, 0));
				tool.AddComponent<tk2dSprite>().SetSprite(tools[type]);
				tool.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
				tool.GetComponent<BoxCollider2D>().enabled = false;
				var selector = tool.AddComponent<ToolSelector>();
				// toolType is the tool's index in tools, so OK is 0 and Wrench is 5. Reordering
				// the array changes every selector's toolType.
				selector.toolType = type;
				selector.icon = scene.toolIcon;
			}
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

		/// <summary>
		/// Adds a top wall at y 60 + margin and a bottom wall at y -40 - margin, each 600 by 20.
		/// Margin 0 gives 60 and -40, while margin 5 gives 65 and -45, a slot 10 wider.
		/// </summary>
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
			// The precise walls start disabled and the friendly ones enabled, so only the wider
			// slot collides until something switches the two sets.
			Walls(precise, 0, false);
			// Find depends on the name Walls builds, "BottomCollider", so lowWall is the precise
			// set's bottom wall at y -40.
			lowWall = precise.transform.Find("BottomCollider").gameObject;
			GameObject friendly = Art.Child(root, "FriendlyColliders", Vector3.zero);
			Walls(friendly, 5, true);
			// The key starts at x -106 and the success point stands at 250, which is 356 further
			// along the slot.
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
			// The handler and the touch controller get the same key and both wall sets, and the
			// handler also points to the touch controller.
			handler.touchCont = touch;
			puzzle.key = key;
			GameObject warning = Art.Child(root, "CreamWarning", new Vector3(-300, 200, 0));
			// The warning is a once-through movie made with 100 and 214 from four sequences. The
			// outline and two masks are its children, so they move with it.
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
