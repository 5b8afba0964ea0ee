/*
 * Builds the barn scene and its rope puzzle. Register adds Scene7's Build, a transition-helper
 * prefab resource and Puzzle5's Build to EngineHost. Scene7's Build lays out the characters, cows,
 * calf, hay, plate, bench, flies and manhole, and makes twenty-five buttons from two parallel
 * tables. It then creates the Scene7 master, writes the buttons into its fields by reflection and
 * wires the walk-in event to some of them. Puzzle5's Build makes a scaled rope container with four
 * ropes and a backdrop, then links the Puzzle5 script, its touch controller and the buttons.
 */
using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// Scene7, the barn: Cream fallen in, Chicky hanging from a rope above x 281, the bench in the
	/// middle (spots at -450, 40 and 530), the cow with the hay above it on the left, the calf on the
	/// right, the plate's four spots, two flies and the manhole. The rope puzzle (Puzzle5) is loaded
	/// beside it.
	/// </summary>
	public class Scene7Scene : StageScene
	{
		public GameObject chicky, cream, hangingChicky, calf, plate, bench, manhole, fly1, fly2, leftCowHead;
		public Scene7 scene;
		public static Puzzle5Scene RopePuzzle;

		public static Scene7Scene Register()
		{
			var s = new Scene7Scene();
			EngineHost.RegisterScene("Scene7", s.Build);
			// The resource factory only creates an empty GameObject named
			// "TemporaryTransitionHelper", registered under that path together with Scene7.
			EngineHost.RegisterResource("Prefabs/TemporaryTransitionHelper", EngineHost.MakePrefab(() => new GameObject("TemporaryTransitionHelper")));
			RopePuzzle = Puzzle5Scene.Register();
			return s;
		}

		/// <summary>
		/// Story bubbles start at scale zero, so they stay invisible until something scales them
		/// up.
		/// </summary>
		static GameObject Bubble(string name, float x, float y)
		{
			GameObject bubble = Thing(name, x, y);
			bubble.transform.localScale = Vector3.zero;
			return bubble;
		}

		/// <summary>Scene7's buttons by field name, each a row of its own so none covers another.</summary>
		static readonly string[] Buttons = { "_button1", "_button2", "_button3", "_button4", "_button5", "_button6", "_button7",
			"_button8", "_button9", "_p1Up", "_p1Right", "_p1Puzzle", "_p1Down", "_p2Up", "_p2Down", "_p2Left", "_p2Right",
			"_p3Up", "_p3Down", "_p3Left", "_p3Action", "_plateButton1", "_plateButton2", "_plateButton3", "_plateButton4" };
		/// <summary>
		/// ButtonX runs parallel to Buttons: entry i is the x of the button written into field
		/// Buttons[i]. Both arrays must keep the same length and order, because a name without a
		/// matching x makes ButtonX[i] throw in the loop below.
		/// </summary>
		static readonly float[] ButtonX = { 624, 620, 281, -387, 545.4263f, 545.4263f, 530, 281, -387, -450, -420, -450, -450,
			40, 40, 10, 70, 530, 530, 500, 530, -350, -100, 440, 600 };

		/// <summary>
		/// Reads the named public field of scene by reflection, so Build must already have set
		/// scene. For a name that is not a public field of Scene7, GetField returns null and the
		/// call fails.
		/// </summary>
		public GameObject Button(string field) { return (GameObject)typeof(Scene7).GetField(field).GetValue(scene); }

		void Build()
		{
			Camera(40, 0, -450, 700);
			PauseMenu();
			cream = Character("Cream", "Player", -150, -150, 100, new string[0], "Idle/4//loop", "Walk/4//loop", "SitDown/3",
				"StandUp/3", "S7_Prologue/6", "SawChickyHanging/5/2", "TryToReachChickyLookUp/5", "TryToReachChicky/5", "TurnLeft/3",
				"TurnRight/3", "BenchPull1/6/2,4", "BenchPull2/4", "BenchClimbUp/4", "BenchClimbDown/4", "PlatePickUp/4/2",
				"PlatePickUpWithMilk/4/2", "PlatePutDown/4/2", "PlatePutDownWithMilk/4/2", "PlateWalk/4//loop",
				"PlateWalkWithMilk/4//loop", "GetMilkFromCow1/8/2,5", "GetMilkFromCow2/6/2", "S7_DoPuzzle/8/3",
				"ClimbOnCalf1/8/3", "LiftManhole/8/2:0,5:1", "ExitManhole/5");
			chicky = Character("Chicky", "InactivePlayer", 281.7292f, -150, 100, new string[0], "Idle/4//loop", "Walk/4//loop",
				"SitDown/3", "StandUp/3", "TurnRight/3", "LiftManhole/6/2,4", "ExitManhole/5");
			// In the barn Chicky starts as the inactive player, hidden and with a disabled
			// collider, while Cream is the player.
			chicky.renderer.enabled = false;
			chicky.AddComponent<BoxCollider2D>().enabled = false;
			cream.AddComponent<LookAtActiveChar>().enabled = false;
			WalkArea(-150);
			CharacterUI();

			var buttons = new GameObject[Buttons.Length];
			for (int i = 0; i < Buttons.Length; i++)
			{
				// Drops the leading underscore and turns p1, p2 and p3 into B1_, B2_ and B3_. For
				// example, "_p2Left" becomes "B2_Left", "_button3" becomes "button3" and
				// "_plateButton1" becomes "plateButton1".
				string name = Buttons[i].Substring(1).Replace("p1", "B1_").Replace("p2", "B2_").Replace("p3", "B3_");
				// Rows run from y -100 for i = 0 to y 500 for i = 24, so repeated x values such as
				// 281 or -387 never share a row.
				buttons[i] = Button(name, "FirstFloorButton", ButtonX[i], -100 + 25 * i, false).gameObject;
				buttons[i].GetComponent<BoxCollider2D>().size = new Vector2(20, 20);
				if (Buttons[i].StartsWith("_plate")) Art.Child(buttons[i], "Mark", Vector3.zero).AddComponent<tk2dSprite>();
			}

			hangingChicky = Thing("HangingChicky", 281, 150, "HangStruggle/20/19", "HangRelease/6", "HangIdle/4");
			hangingChicky.tag = "Substitute";
			hangingChicky.AddComponent<PlayAnimationAtRandom>().clips = new[] { "HangIdle" };
			hangingChicky.GetComponent<PlayAnimationAtRandom>().enabled = false;
			hangingChicky.AddComponent<S7HangingChicky>();
			GameObject creamSubA = Thing("CreamSubA", 530, -100, "TryToReachChicky/5");
			creamSubA.renderer.enabled = false;
			GameObject creamSubB = Thing("CreamSubB", 530, -60, "ClimbOnCalf2/5", "ReleaseChicky/6/3");
			creamSubB.renderer.enabled = false;
			GameObject leftCow = Thing("LeftCow", -387, -120, "S7_CowIdle/4", "S7_CowLookUp/6/2", "S7_CowTurn/5");
			leftCow.AddComponent<PlayAnimationAtRandom>().clips = new[] { "S7_CowIdle" };
			// The cow's head sits over the cow at x -387, hidden and with its random eating
			// switched off. The cow itself plays its idle at random from the start.
			leftCowHead = Thing("LeftCowHead", -387, -80, "S7_CowHeadEat/4");
			leftCowHead.renderer.enabled = false;
			leftCowHead.AddComponent<PlayAnimationAtRandom>().clips = new[] { "S7_CowHeadEat" };
			leftCowHead.GetComponent<PlayAnimationAtRandom>().enabled = false;
			GameObject leftCowBody = Thing("LeftCowBody", -387, -130);
			leftCowBody.renderer.enabled = false;
			calf = Thing("Calf", 620, -150, "S7_CalfIdle/4", "S7_CalfDrinkMilk/10/1:0,3:1,5:2,8:3", "S7_CalfNoMilk/10/1:0,3:1,5:2,7:3,8:4",
				"S7_CalfWalkLoop/95/1:0,5:1,80:2,85:1,92:3//30");
			calf.AddComponent<PlayAnimationAtRandom>().clips = new[] { "S7_CalfIdle" };
			GameObject hangingHay = Thing("HangingHay", -387, 200, "S7_HangingHayDrop/6/2");
			GameObject hayPieces = new GameObject("FloatingHay");
			// Three hay pieces at x -400, -385 and -370 (y 150), each hidden and given the falling
			// clip. All sit under one parent, which Scene7 receives as floatingHayParent.
			for (int n = 0; n < 3; n++)
				Art.Animated(Art.Child(hayPieces, "HayPiece" + n, new Vector3(-400 + 15 * n, 150, 0)), "S7_HangingHayPieceFall/4").renderer.enabled = false;
			plate = Thing("Plate", 600, -160);
			bench = Thing("Bench", 40, -150);
			manhole = Thing("Manhole", 545.4263f, -170);
			fly1 = Fly("Fly1", -200, "S7_Flies01", "S7_Fly1Buzz");
			fly2 = Fly("Fly2", 300, "S7_Flies02", "S7_Fly2Buzz");
			GameObject jump = Thing("ManholeJumpPoint", 545.4263f, -150);
			GameObject cutscene = Thing("ManholeCutscene", 3000, 0);
			Thing("GrayShader", 0, 0).tag = "ToBeChanged";

			// The walk-in event stands at x 149.42 on the walk line, targets Cream and knows the
			// hanging Chicky. Its button slots are filled further down, once the master exists.
			var walkIn = new GameObject("EventWalkToChicky").AddComponent<EventWalkToChicky>();
			walkIn.transform.position = new Vector3(149.42f, -150, 0);
			walkIn.target = cream.transform;
			walkIn.hangingChicky = hangingChicky;

			scene = Master<Scene7>();
			// The barn starts with the character icons hidden: the prologue shows Cream's alone.
			stageMaster.GetComponent<UIHandler>().visibility = false;
			stageMaster.AddComponent<PuzzleCameraChanger>();
			// The buttons reach the master only here, by field name. The walk-in assignments below
			// read those fields back, so they must come after this loop or they would read null.
			for (int i = 0; i < Buttons.Length; i++) typeof(Scene7).GetField(Buttons[i]).SetValue(scene, buttons[i]);
			walkIn.enableThisWhenDone1 = scene._plateButton4;
			walkIn.enableThisWhenDone2 = scene._button1;
			walkIn.enableThisWhenDone3 = scene._button2;
			walkIn.enableThisWhenDone4 = scene._button9;
			walkIn.enableThisWhenDone5 = scene._p2Left;
			walkIn.enableThisWhenDone6 = scene._p2Right;
			walkIn.enableThisWhenDone7 = scene._p2Up;
			scene.hangingChicky = hangingChicky;
			scene.creamSubA = creamSubA;
			scene.creamSubB = creamSubB;
			scene.rightCow = Thing("RightCow", -550, -120);
			scene.leftCow = leftCow;
			scene.leftCowHead = leftCowHead;
			scene.leftCowBody = leftCowBody;
			scene.leftCowStoryBubble = Bubble("LeftCowStoryBubble", -387, 0);
			scene.calf = calf;
			scene.calfStoryBubble = Bubble("CalfStoryBubble", 620, 0);
			scene.hangingHay = hangingHay;
			scene.hangingHayRope = Thing("HangingHayRope", -387, 260, "S7_HangingHayRope/4");
			scene.floatingHayParent = hayPieces.transform;
			scene.hay = Thing("Hay", -387, 200);
			scene.plate = plate;
			scene.bench = bench;
			scene.manhole = manhole;
			scene.fly1 = fly1;
			scene.fly2 = fly2;
			scene.manholeJumpPoint = jump;
			scene.manholeCutscene = Art.Movie(cutscene, 30, GAFWrapMode.Once, 30);
		}

		/// <summary>
		/// Places a fly at y 100 with a looping clip, a 30 by 30 collider that starts disabled, and
		/// an S7Flies naming its sound.
		/// </summary>
		static GameObject Fly(string name, float x, string clip, string sound)
		{
			GameObject fly = Thing(name, x, 100, clip + "/10/3:1,8:2/loop");
			fly.AddComponent<BoxCollider2D>().size = new Vector2(30, 30);
			fly.GetComponent<BoxCollider2D>().enabled = false;
			fly.AddComponent<S7Flies>()._audioClipName = sound;
			return fly;
		}
	}

	/// <summary>
	/// Puzzle5, the ropes: the ropes that hold the hay (under the solution parent) among the others,
	/// on a backdrop that can be zoomed and dragged; the buttons. Loaded beside Scene7.
	/// </summary>
	public class Puzzle5Scene : PuzzleScene
	{
		public Puzzle5 puzzle;
		public GameObject ropes, backdrop, solve, reset, quit, zoom, skip;
		/// <summary>
		/// Both arrays are pre-sized to two, matching the four ropes Build creates. The Solution
		/// and Others parent objects keep the same grouping.
		/// </summary>
		public P5RopeBehavior[] solution = new P5RopeBehavior[2], others = new P5RopeBehavior[2];

		public static Puzzle5Scene Register()
		{
			var s = new Puzzle5Scene();
			EngineHost.RegisterScene("Puzzle5", s.Build);
			return s;
		}

		/// <summary>
		/// Each rope is a sprite with a 30 by 200 collider at z -1, against the backdrop's z 1. The
		/// method returns the rope's P5RopeBehavior rather than its object.
		/// </summary>
		P5RopeBehavior Rope(GameObject parent, string name, float x)
		{
			GameObject rope = Art.Child(parent, name, new Vector3(x, 0, -1));
			rope.AddComponent<tk2dSprite>();
			rope.AddComponent<BoxCollider2D>().size = new Vector2(30, 200);
			return rope.AddComponent<P5RopeBehavior>();
		}

		void Build()
		{
			Root("Puzzle5", "PuzzleContainer");
			ropes = Art.Child(root, "Ropes", Vector3.zero);
			ropes.transform.localScale = new Vector3(.6f, .6f, 1);
			ropes.AddComponent<P5MoveArea>().puzzleCam = camera;
			backdrop = Art.Child(ropes, "Backdrop", new Vector3(0, 0, 1));
			backdrop.AddComponent<tk2dSprite>();
			backdrop.AddComponent<BoxCollider2D>().size = new Vector2(800, 500);
			GameObject solutionParent = Art.Child(ropes, "Solution", Vector3.zero);
			GameObject otherParent = Art.Child(ropes, "Others", Vector3.zero);
			// From left to right the ropes run A at -200, B at -100, C at 0 and D at 100,
			// alternating between the solution and other groups.
			solution[0] = Rope(solutionParent, "RopeA", -200);
			solution[1] = Rope(solutionParent, "RopeC", 0);
			others[0] = Rope(otherParent, "RopeB", -100);
			others[1] = Rope(otherParent, "RopeD", 100);
			GameObject script = Art.Child(root, "PuzzleScript", Vector3.zero);
			// The script object carries the "PuzzleScript" tag beside Puzzle5 and the touch
			// controller, and both components are given the same two rope parents.
			script.tag = "PuzzleScript";
			puzzle = script.AddComponent<Puzzle5>();
			puzzle.main = root;
			puzzle.solutionParent = solutionParent;
			puzzle.otherParent = otherParent;
			puzzle.ropesParent = ropes;
			var touch = script.AddComponent<P5TouchController>();
			touch.backdrop = backdrop;
			touch.solutionParent = solutionParent;
			touch.otherParent = otherParent;
			solve = Button("Solve", 5, 300, -330);
			reset = Button("Reset", 5, -300, -330);
			quit = Button("Quit", 5, -150, -330);
			zoom = Button("Zoom", 5, 150, -330);
			puzzle.zoomSprite = zoom.GetComponent<tk2dSprite>();
			skip = MaskedSkip(5, 0, -330);
		}
	}
}
