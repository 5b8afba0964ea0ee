/*
 * Builds Scene5 and registers Puzzle4 beside it, then defines Puzzle4Scene for the pipe puzzle.
 * Scene5's Build creates a hidden Chicky and Cream, and fourteen numbered buttons from position
 * and visibility tables. It adds the trigger animations, hidden substitute figures, the bluebird
 * with its bubbles, the props and pump parts, three haltpoints with EventPushback, the singing
 * birds and three rain batches. Last it creates the Scene5 master and fills its fields, by hand
 * and, for the buttons, by reflection. Puzzle4's Build gives the puzzle its root, pipe parent,
 * three pipe prefabs, needle and solve button.
 */
using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// Scene5, the farm: Chicky on the right, the sleeping corgi in the middle, Cream on the left under
	/// the shelf with the pail; the table with the plug and the bucket, the pump (Puzzle4, loaded
	/// beside it), the bluebird, the singing birds and the eagle.
	/// </summary>
	public class Scene5Scene : StageScene
	{
		public GameObject chicky, cream, bluebird, ball, corgi, rain1, eagle;
		/// <summary>
		/// Size 15 with index 0 unused. Build fills 1 to 14, so each index matches the button name
		/// 1F_Bi and the master's _buttoni field.
		/// </summary>
		public HitButton[] buttons = new HitButton[15];
		public Scene5 scene;
		/// <summary>
		/// Static: Register sets it, and every Scene5Scene shares it.
		/// </summary>
		public static Puzzle4Scene PipePuzzle;

		public static Scene5Scene Register()
		{
			var s = new Scene5Scene();
			EngineHost.RegisterScene("Scene5", s.Build);
			EngineHost.RegisterResource("Prefabs/TemporaryTransitionHelper", EngineHost.MakePrefab(() => new GameObject("TemporaryTransitionHelper")));
			PipePuzzle = Puzzle4Scene.Register();
			return s;
		}

		static GameObject Thing(string name, string tag, float x, float y, params string[] clips)
		{
			// Calls the Thing overload without a tag, then sets the tag on the result.
			GameObject go = Thing(name, x, y, clips);
			go.tag = tag;
			return go;
		}

		/// <summary>
		/// Turns off the renderer and returns the same object, so it can wrap a creation call.
		/// </summary>
		static GameObject Hidden(GameObject go) { go.renderer.enabled = false; return go; }

		/// <summary>
		/// Aims an EventPushback at one character. The distances used below are 150 for the right
		/// haltpoint and -120 and -150 for the two left ones.
		/// </summary>
		static EventPushback Pushback(GameObject go, GameObject target, float distance)
		{
			var push = go.AddComponent<EventPushback>();
			push.targetPlayer = target;
			push._pushbackDistance = distance;
			return push;
		}

		void Build()
		{
			Camera(320, 0, -450, 600);
			// The tracker is disabled here too, so the camera keeps its given position.
			camera.GetComponent<CameraTracker>().enabled = false;
			PauseMenu();
			chicky = Hidden(Character("Chicky", "Player", 300, -150, 100, new[] { "SS5_DogBite/6/3", "SS5_PassMonster/6/3", "SS5_CannotFitBucket/6" },
				"Idle/4//loop", "Walk/4//loop", "SitDown/3", "StandUp/3", "TurnLeft/3", "TurnRight/3", "ShakeTable/6/2",
				"PlugIn/6/2:0,4:1", "LookAtCamera/3", "WearBucket/2", "BucketWalk/4//loop", "BucketWalkSlow/4//loop",
				"Static_Backward/4/1", "TakeOffTheBucket/4", "TryToJump/4", "LookUp/3", "LookUpBlink/3", "LookDown/3",
				"HelpCreamUp/8/2:1,5:2", "GetTakenByEagle/10/1:0,3:1,6:2"));
			Art.AddClips(chicky.transform.Find("EmoticonBubble/Emoticon").gameObject, "E_Question/4", "E_Cream/4");
			cream = Hidden(Character("Cream", "InactivePlayer", -330, -150, 100, new[] { "SS5_DogBite/6/3" },
				"Idle/4//loop", "Walk/4//loop", "SitDown/3", "StandUp/3", "SitDownNoIdle/3", "BeingClimbedOn/4",
				"LookAtButterPailRight/4", "LookAtButterPailLeft/4", "DropPail/5", "StruggleInPail/4//loop",
				"BeingHelpedUp/6/2", "GetTakenByEagle/6/2", "Static_Backward/4/1"));
			cream.AddComponent<LookAtActiveChar>().enabled = false;
			WalkArea(-150);
			// The UI holder is a child of the camera at local (0, 300, 1), so it moves with the
			// camera.
			GameObject ui = Art.Child(camera.gameObject, "UI", new Vector3(0, 300, 1));
			ui.tag = "UI";
			new GameObject("CharacterSwitcher").AddComponent<CharacterSwitcher>();

			// Buttons 1 to 14 as the scene script numbers them.
			float[] at = { 0, 246.5549f, 200, 270, 385.8015f, -250, -370, 531.5389f, -370, -330, 180, 171, 100, 58, 236.778f };
			bool[] shown = { false, false, false, true, false, false, false, true, false, false, true, false, false, false, true };
			for (int i = 1; i <= 14; i++)
				buttons[i] = Button("1F_B" + i, "FirstFloorButton", at[i], i == 14 ? 168 : i == 10 ? 20 : -60, shown[i]);

			var animations = new GameObject("Animations") { tag = "TriggerAnimation" };
			corgi = Art.Child(animations, "Corgi", new Vector3(0, -150, 0));
			Art.Animated(corgi, "S5_CorgiYawn/6", "S5_CorgiLayDownYawn/5", "S5_CorgiSleeping/6/2/loop", "S5_CorgiWakesUp/4",
				"S5_CorgiLookAround1/4", "S5_CorgiLookAround1Rev/4", "S5_CorgiLookAround2/4", "S5_CorgiLookAround2Rev/4",
				"S5_CorgiChaseBall/5/2");
			Art.Animated(Art.Child(animations, "Zzz", new Vector3(0, -80, 0)), "S5_Zzz/4");
			Art.Animated(Art.Child(animations, "Table", new Vector3(246, -120, 0)), "S5_TTableShakeBefore/4",
				"S5_TTableShakeAfter/8/3:0,6:1", "S5_TTableShakeOnMachine/4", "S5_TTablePipeCapFall/4");
			// The plug is at z 2, behind the z 0 table.
			Art.Animated(Art.Child(animations, "Plug", new Vector3(200, -120, 2)), "S5_TPlugFall/4", "S5_TPlugPlugin/4");
			Art.Animated(Art.Child(animations, "Shelf", new Vector3(100, -40, 0)), "S5_TShelfPipeCapFall/5/2");
			GameObject bowl = Art.Child(animations, "Bowl", new Vector3(171, -160, 0));
			Art.Animated(bowl, "S5_BowlFlipOver/4", "S5_BowlWaterDriesUp/4");
			Thing("GrayShader", "ToBeChanged", 0, 0);

			GameObject prologueChicky = Thing("PrologueChicky", "Substitute", 40, -150, "S5_Prologue_Part1/4", "S5_Prologue_Part2/6/2",
				"S5_Prologue_Part3/8/2:1,5:2", "S5_Prologue_Part4/6/2");
			GameObject prologueCream = Thing("PrologueCream", "Substitute", -300, -150, "S5_Prologue_Part1/4/2",
				"S5_Prologue_Part2/8/2:1,4:2,6:3", "S5_Prologue_Part3/4/2");
			// Substitutes A to D and CreamSubB start hidden. Each sits where its actions take
			// place, for example D at the pump's x 531 and A at button 4's x 385.8.
			GameObject subA = Hidden(Thing("ChickySubA", "Substitute", 385, -150, "WearBucket/6/2"));
			GameObject subB = Hidden(Thing("ChickySubB", "Substitute", 253, -150, "WearPailAndMove1/12/2:0,4:1,6:2,8:3", "WearPailAndMove2/6/2"));
			GameObject subC = Hidden(Thing("ChickySubC", "Substitute", -370, -150, "ClimbOnCream/5", "TurnRight/3", "GetPail/5", "DropPail/5"));
			GameObject subD = Hidden(Thing("ChickySubD", "Substitute", 531, -150, "PumpWater1/5", "PumpWater2/5", "PumpWater3/5"));
			GameObject creamSubB = Hidden(Thing("CreamSubB", "Substitute", -8, -150, "WearPailAndMove1/12/3:1,6:2", "WearPailAndMove2/6/2"));

			// The bluebird starts at button 14's x (236.778), below it at y -232.
			bluebird = Thing("Bluebird", "Untagged", 236.778f, -232.2659f, "S5_BirdIdle/4//loop", "S5_BirdFlyToFloor/6",
				"S5_BirdFlyToFence/6", "S5_BirdFlyToRoof/6", "S5_BirdFlyToDropBall/12/2:1,5:2,8:3", "S5_BirdAvoidBall/6",
				"S5_BirdFlyAway/6/2");
			bluebird.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
			// Both bubbles sit 80 above the bird at z -1 and start scaled to zero.
			GameObject birdStory = Art.Child(bluebird, "StoryBubble", new Vector3(0, 80, -1));
			birdStory.transform.localScale = Vector3.zero;
			Art.Animated(Art.Child(birdStory, "Story", Vector3.zero), "SS5_BallPlan/6");
			GameObject birdEmoticon = Art.Child(bluebird, "EmoticonBubble", new Vector3(0, 80, -1));
			birdEmoticon.transform.localScale = Vector3.zero;
			Art.Animated(Art.Child(birdEmoticon, "Emoticon", Vector3.zero), "E_Water/4");
			var bird = bluebird.AddComponent<S5Bluebird>();
			// BirdThirsty is far below the view at y -600 and scaled to zero. S5Bluebird receives
			// it as emoticonParent.
			GameObject thirsty = Thing("BirdThirsty", "Untagged", 171, -600);
			thirsty.transform.localScale = Vector3.zero;
			bird.bowl = bowl;
			bird.emoticonParent = thirsty;
			GameObject birdOnHay = Thing("BluebirdOnHay", "Untagged", -200, -30, "S5_BirdFlyAwayShortVer/4/1");
			ball = Hidden(Thing("Ball", "Untagged", 100, -40, "S5_BallDroppedByBird/6/3", "S5_BallDroppedByItself/8/2:1,5:2"));
			eagle = Thing("Eagle", "Untagged", -1500, 600, "S5_EagleSwoopIn/6");
			GameObject eagleShadow = Thing("EagleShadow", "Untagged", 900, -200);
			GameObject eagleDust = Thing("EagleDust", "Untagged", 200, -150, "S5_EagleSwoopInDust/6");
			GameObject leftBucket = Thing("LeftBucket", "Untagged", -250, -150);
			GameObject rightBucket = Hidden(Thing("RightBucket", "Untagged", 385, -150));
			GameObject rightBucket2 = Hidden(Thing("RightBucket2", "Untagged", -8, -150));
			GameObject greenPail = Thing("GreenPail", "Untagged", -370, 0);
			GameObject pumpBasin = Thing("PumpBasin", "Untagged", 531, -170, "S5_PumpWater/4");
			GameObject pumpHandle = Thing("PumpHandle", "Untagged", 531, -100, "S5_PumpHandle/4");
			GameObject pumpCap = Thing("PumpCap", "Untagged", 531, -60, "S5_PumpCapBurst/4/2");
			GameObject pumpCapSub = Thing("PumpCapSub", "Untagged", 531, -60, "S5_TPipeCapFall/6/2:1,4:2");
			GameObject eagleCutscene = new GameObject("EagleCutscene");

			// The right haltpoint at x 120 pushes Chicky by 150. It also carries an EventSneakPass
			// that starts disabled and is given creamHalt as the haltpoint to disable.
			GameObject haltRight = new GameObject("ChickyHaltpointRight");
			haltRight.transform.position = new Vector3(120, -150, 0);
			EventPushback pushRight = Pushback(haltRight, chicky, 150);
			pushRight.bluebird = bluebird;
			pushRight.bluebirdButton = buttons[14].gameObject;
			var sneak = haltRight.AddComponent<EventSneakPass>();
			sneak.targetPlayer = chicky;
			sneak.enabled = false;
			GameObject haltLeft = new GameObject("ChickyHaltpointLeft");
			haltLeft.transform.position = new Vector3(-80, -150, 0);
			EventPushback pushLeft = Pushback(haltLeft, chicky, -120);
			pushLeft.bluebird = bluebird;
			pushLeft.bluebirdButton = buttons[14].gameObject;
			// The left haltpoint starts inactive. The Cream haltpoint shares its x of -80 and
			// stays active.
			haltLeft.SetActive(false);
			GameObject creamHalt = new GameObject("CreamHaltpoint");
			creamHalt.transform.position = new Vector3(-80, -150, 0);
			EventPushback pushCream = Pushback(creamHalt, cream, -150);
			pushCream.bluebird = bluebird;
			pushCream.bluebirdButton = buttons[14].gameObject;
			sneak.disableHaltpoint = creamHalt;

			var singer = new GameObject("SingingBirds").AddComponent<SingingBird>();
			string[] tones = { "Do", "Re", "Mi" };
			for (int i = 0; i < 3; i++)
			{
				// Do, Re and Mi sit at x -200, -150 and -100, y 250, each tappable through a 40x40
				// collider.
				GameObject tone = Thing(tones[i], "Untagged", -200 + 50 * i, 250, "Sing/3");
				tone.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
				tone.AddComponent<IndividualSingingBird>();
			}

			scene = Master<Scene5>();
			stageMaster.AddComponent<PuzzleCameraChanger>();
			var rain = stageMaster.AddComponent<Rain>();
			GameObject[] batches = new GameObject[3];
			for (int b = 0; b < 3; b++)
			{
				batches[b] = new GameObject("RainBatch" + (b + 1));
				// Each batch holds two drops, at (0, 300) and (100, 300).
				for (int d = 0; d < 2; d++) Art.Animated(Art.Child(batches[b], "Drop" + d, new Vector3(100 * d, 300, 0)), "Drop/3//loop");
			}
			// The first batch is also kept in rain1.
			rain.rainBatch1 = rain1 = batches[0];
			rain.rainBatch2 = batches[1];
			rain.rainBatch3 = batches[2];
			bird.stageMaster = stageMaster;
			// The bird's bottom and top buttons are 1F_B11 and 1F_B14. 1F_B14 is also the
			// bluebirdButton of all three pushbacks.
			bird._bluebirdButtonBtm = buttons[11].gameObject;
			bird._bluebirdButtonTop = buttons[14].gameObject;

			var fields = typeof(Scene5);
			// Scene5 needs public fields _button1 to _button14. GetField returns null for a
			// missing name, and SetValue then throws.
			for (int i = 1; i <= 14; i++) fields.GetField("_button" + i).SetValue(scene, buttons[i].gameObject);
			// TempSnapspot is a new empty object at the origin.
			scene.tempSnapspot = new GameObject("TempSnapspot");
			scene.prologueChicky = prologueChicky;
			scene.prologueCream = prologueCream;
			scene.eagleCutscene = Art.Movie(eagleCutscene, 30, GAFWrapMode.Once, 20);
			scene.chickySubA = subA;
			scene.chickySubB = subB;
			scene.chickySubC = subC;
			scene.chickySubD = subD;
			scene.creamSubB = creamSubB;
			scene.bluebird = bluebird;
			scene.bluebirdOnHay = birdOnHay;
			scene.ball = ball;
			scene.eagle = eagle;
			scene.eagleShadow = eagleShadow;
			scene.eagleDust = eagleDust;
			scene.leftBucket = leftBucket;
			scene.rightBucket = rightBucket;
			scene.rightBucket2 = rightBucket2;
			scene.greenPail = greenPail;
			scene.pumpBasin = pumpBasin;
			scene.pumpHandle = pumpHandle;
			scene.pumpCap = pumpCap;
			scene.pumpCapSub = pumpCapSub;
			scene.chickyHaltpointLeft = haltLeft;
			scene.chickyHaltpointRight = haltRight;
			scene.creamHaltpoint = creamHalt;
		}
	}

	/// <summary>
	/// Puzzle4, the pipes: the 7x7 grid the puzzle builds from its three pipe prefabs, the pressure
	/// needle and the buttons. Loaded beside Scene5.
	/// </summary>
	public class Puzzle4Scene : PuzzleScene
	{
		public Puzzle4 puzzle;
		public GameObject solve, reset, quit, skip, needle;

		public static Puzzle4Scene Register()
		{
			var s = new Puzzle4Scene();
			EngineHost.RegisterScene("Puzzle4", s.Build);
			return s;
		}

		static GameObject Pipe(int type)
		{
			// Each call makes its own prefab, with names built from the type. Type 2 gives PipeT2,
			// with clips starting P4_T2Idle, P4_T2W1, P4_T2W2 and P4_T2Loop, a 55x55 collider and
			// pipeType 2.
			return EngineHost.MakePrefab(() =>
			{
				var pipe = new GameObject("PipeT" + type);
				string t = "P4_T" + type;
				Art.Animated(pipe, t + "Idle/1", t + "W1/3", t + "W2/3", t + "Loop/3//loop");
				pipe.AddComponent<BoxCollider2D>().size = new Vector2(55, 55);
				pipe.AddComponent<P4PipeBehavior>().pipeType = type;
				return pipe;
			});
		}

		void Build()
		{
			Root("Puzzle4", "PuzzleContainer");
			GameObject script = Art.Child(root, "PuzzleScript", Vector3.zero);
			script.tag = "PuzzleScript";
			puzzle = script.AddComponent<Puzzle4>();
			// P4PipeList sits on the same object as Puzzle4.
			script.AddComponent<P4PipeList>();
			puzzle.main = root;
			puzzle.pipeParent = Art.Child(root, "Pipes", Vector3.zero);
			puzzle.pipePrefabT1 = Pipe(1);
			puzzle.pipePrefabT2 = Pipe(2);
			puzzle.pipePrefabT3 = Pipe(3);
			needle = Art.Child(root, "Needle", new Vector3(380, 200, 0));
			Art.Animated(needle, "Needle/4");
			puzzle.pressureNeedle = needle;
			// Only Solve is also handed to the puzzle. Reset, Quit and Skip are kept only in this
			// object's fields.
			solve = puzzle.solveButton = Button("Solve", 4, 300, -330);
			reset = Button("Reset", 4, -300, -330);
			quit = Button("Quit", 4, -150, -330);
			skip = MaskedSkip(4, 0, -330);
		}
	}
}
