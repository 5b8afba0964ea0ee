/*
 * Builds Scene4 and registers Puzzle2 beside it, then defines Puzzle2Scene, which lays out the
 * ant-tunnel puzzle. Scene4's Build creates the two characters with extra emoticon clips, eight
 * buttons with 150-unit ranges, the trigger animations and ToBeChanged props, and four worms wired
 * into EventWorm. It then hands the two cutscene movies and the nest to the Scene4 master.
 * Puzzle2's Build puts a marker at each of the sixteen junctions and an ant and an arrow at
 * junctions 1 to 14, storing them into P2OnPlay's numbered fields by reflection, then adds Cream's
 * movie and the puzzle buttons.
 */
using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// Scene4, outside the house: Chicky comes out, Cream is stuck inside until the house is kicked
	/// open; the worm chase, the rock and the chicks that block the worm's holes, the fence post the
	/// sisters push over together, the ants puzzle (Puzzle2, loaded beside it) and the puddle.
	/// </summary>
	public class Scene4Scene : StageScene
	{
		public GameObject chicky, cream, fencePost, happyRay;
		public GameObject[] worms = new GameObject[4];
		public HitButton house, callChicks, rock, eatWorm, fence, antsNow, ants, exit;
		public EventWorm wormEvent;
		public Scene4 scene;
		/// <summary>
		/// Static: Register sets it, and every Scene4Scene shares it.
		/// </summary>
		public static Puzzle2Scene AntsPuzzle;

		public static Scene4Scene Register()
		{
			var s = new Scene4Scene();
			EngineHost.RegisterScene("Scene4", s.Build);
			// The same empty-object prefab that Scene3Scene and Scene5Scene register.
			EngineHost.RegisterResource("Prefabs/TemporaryTransitionHelper", EngineHost.MakePrefab(() => new GameObject("TemporaryTransitionHelper")));
			AntsPuzzle = Puzzle2Scene.Register();
			return s;
		}

		/// <summary>
		/// Creates an object with the given tag at (x, y, 0). It is animated from the clips when
		/// any are given, and otherwise gets a plain sprite.
		/// </summary>
		static GameObject Tagged(string name, string tag, float x, float y, params string[] clips)
		{
			var go = new GameObject(name) { tag = tag };
			go.transform.position = new Vector3(x, y, 0);
			if (clips.Length > 0) Art.Animated(go, clips); else go.AddComponent<tk2dSprite>();
			return go;
		}

		void Build()
		{
			Camera(-200, 0, -450, 450);
			PauseMenu();
			chicky = Character("Chicky", "Player", -250, -150, 100, new[] { "SS4_Teamwork/6" },
				"Idle/4//loop", "Walk/4//loop", "SitDown/3", "StandUp/3", "ExitHouse/40/32", "TurnRight/3", "TurnLeft/3",
				"PushRock/6/2,4", "LookUp/3", "LookUpBlink/3", "LookDown/3", "TryWater/5", "TeamworkPush1/6/3",
				"TeamworkPush2/5", "TeamworkPush3/5", "FoundAnts/5", "JumpOnFencePost/12/2,4,6,8");
			// Extra clips go onto the EmoticonBubble/Emoticon child under the character. Find
			// returns null if that path is absent, and reading gameObject would then throw.
			Art.AddClips(chicky.transform.Find("EmoticonBubble/Emoticon").gameObject, "E_Cream/4", "E_Shock/4");
			cream = Character("Cream", "InactivePlayer", -320, -150, 100, new[] { "SS4_Story/6", "SS4_Teamwork/6" },
				"Idle/4//loop", "Walk/4//loop", "SitDown/3", "StandUp/3", "LayDown/4", "CatchWorm/6/3", "GotWorm/6/3",
				"TurnLeft/3", "TeamworkPush1/6", "TeamworkPush2/5", "TeamworkPush3/8/2,5", "TiredBreathe/4//loop",
				"TiredSitDown/4", "TiredYawn/4", "FoundAnts/5", "RedoPuzzle2/5", "FailPuzzle2/5", "WalkOnPuddle/10/2,5,8",
				"WalkOnPuddle2/6/3");
			Art.AddClips(cream.transform.Find("EmoticonBubble/Emoticon").gameObject, "E_Shock/4", "E_EnergyFull/4", "E_Chicky/4");
			cream.renderer.enabled = false;
			cream.AddComponent<LookAtActiveChar>().enabled = false;
			WalkArea(-150);
			CharacterUI();

			house = Button("1F_EM1", "FirstFloorButton", -330, -60, false);
			rock = Button("1F_EM3", "FirstFloorButton", -60, -60, false);
			callChicks = Button("1F_EM2", "FirstFloorButton", 250, -60, false);
			eatWorm = Button("1F_EM4", "FirstFloorButton", -390, -60, false);
			fence = Button("1F_EM5", "FirstFloorButton", 375, -60);
			// Scene4 never offers it: the ants are found through 1F_EM7 once the post is down.
			antsNow = Button("1F_EM6", "FirstFloorButton", 300, 60, false);
			ants = Button("1F_EM7", "FirstFloorButton", 395, 60, false);
			// Only 1F_EM7 gets HitButtonManualUpdate.
			ants.gameObject.AddComponent<HitButtonManualUpdate>();
			exit = Button("Exit", "FirstFloorButton", 440, -150);
			// A button here shows when the character comes near it.
			foreach (HitButton b in new[] { house, rock, callChicks, eatWorm, fence, antsNow, ants, exit })
				b.leftRange = b.rightRange = 150;
			// Reached from where the fence cutscene leaves Chicky (x 235).
			ants.leftRange = 200;

			var animations = new GameObject("Animations") { tag = "TriggerAnimation" };
			GameObject creamSub = Art.Child(animations, "CreamSubstitute", new Vector3(-320, -150, 0));
			Art.Animated(creamSub, "Peek/3", "Stuck/3", "StuckIdle/3", "Squeeze/5/2", "SqueezeBack/5/2");
			for (int i = 1; i <= 2; i++)
			{
				// The two chicks sit at x 240 and 280, y -100, near the chicks' button at 250.
				GameObject chick = Art.Child(animations, "TinyChickyW" + i, new Vector3(200 + 40 * i, -100, 0));
				Art.Animated(chick, "ChickIdle/3", "S4_ChickCheckWorm1/6", "S4_ChickCheckWorm2/60");
				// PlayAnimationAtRandom is given only ChickIdle to pick from.
				chick.AddComponent<PlayAnimationAtRandom>().clips = new[] { "ChickIdle" };
			}
			Art.Animated(Art.Child(animations, "Puddle", new Vector3(420, -160, 0)), "S4_FencePostDrops/6/3");

			// Tagged Substitute and hidden at first. It is placed at x 265, beside the chicks'
			// button.
			GameObject chickySub = Tagged("ChickySub", "Substitute", 265, -150, "TurnLeft/3", "AskChicksForHelp/6/3");
			chickySub.renderer.enabled = false;
			Tagged("HouseCrack", "ToBeChanged", -320, -100, "S4_HouseCrack1/3", "S4_HouseCrack2/3", "S4_HouseCrack3/3").renderer.enabled = false;
			fencePost = Tagged("FencePost", "ToBeChanged", 390, -120, "S4_FencePostPushed1/4", "S4_FencePostPushed2/6/3");
			Tagged("ForegroundFencePost", "ToBeChanged", 390, -120);
			happyRay = Tagged("HappyRay", "ToBeChanged", -320, -100, "Ray/4//loop");
			// The ray is scaled to zero, so it cannot be seen even though its renderer stays on.
			happyRay.transform.localScale = Vector3.zero;
			Tagged("HouseWoodCover", "ToBeChanged", -320, -150);
			Tagged("HouseWoodHole", "ToBeChanged", -320, -150).renderer.enabled = false;
			Tagged("Rock", "ToBeChanged", -30, -150);
			Tagged("GrayShader", "ToBeChanged", 0, 0);
			// The nest is untagged and hidden. It reaches the master as antsNest.
			GameObject nest = Tagged("AntsNest", "Untagged", 330, -150, "Nest/4//loop");
			nest.renderer.enabled = false;

			wormEvent = new GameObject("WormEvent").AddComponent<EventWorm>();
			// Worm i+1 sits at wormAt[i], all at y -160. The fourth, at -380, lies beside the
			// eat-worm button at -390.
			float[] wormAt = { -200, 0, 150, -380 };
			for (int i = 0; i < 4; i++)
			{
				worms[i] = Tagged("Worm" + (i + 1), "Untagged", wormAt[i], -160, "S4_WormDigIn/3", "S4_WormDigOut/3", "S4_WormIdle/3//loop", "S4_WormEaten/4");
				worms[i].renderer.enabled = false;
				// queueNo runs 1 to 4 in array order, not in order of x.
				worms[i].AddComponent<WormIndividual>().queueNo = i + 1;
			}
			wormEvent.worm1 = worms[0];
			wormEvent.worm2 = worms[1];
			wormEvent.worm3 = worms[2];
			wormEvent.worm4 = worms[3];
			// worm4 and wormCreamTries are the same object.
			wormEvent.wormCreamTries = worms[3];

			GameObject kick = new GameObject("KickHouseCutscene");
			// The kick cutscene starts scaled to zero, while the fence cutscene keeps a scale of
			// one.
			kick.transform.localScale = Vector3.zero;
			GameObject fenceCutscene = new GameObject("FencePostCutscene");

			scene = Master<Scene4>();
			stageMaster.AddComponent<PuzzleCameraChanger>();
			scene.kickHouseCutscene = Art.Movie(kick, 100, GAFWrapMode.Once, 60);
			scene.fencePostCutscene = Art.Movie(fenceCutscene, 300, GAFWrapMode.Once, 240);
			scene.antsNest = nest;
		}
	}

	/// <summary>
	/// Puzzle2, the ant tunnels: the hill (junction 0), junctions 1 to 14 with an ant and an arrow
	/// each, the way out (15); the queen, Cream waiting to eat, the counter and the buttons. Loaded
	/// beside Scene4.
	/// </summary>
	public class Puzzle2Scene : PuzzleScene
	{
		public Puzzle2 puzzle;
		public P2OnPlay play;
		public GameObject queen, solve, reset, quit, skip, counter;
		/// <summary>
		/// Index 0 stays null, because the loop fills only junctions 1 to 14.
		/// </summary>
		public P2ArrowBehavior[] arrows = new P2ArrowBehavior[15];
		public GAFMovieClip cream, rocks;

		public static Puzzle2Scene Register()
		{
			var s = new Puzzle2Scene();
			EngineHost.RegisterScene("Puzzle2", s.Build);
			return s;
		}

		/// <summary>Where junction n is, in the tunnels' space (the far ends of P2OnPlay's routes).</summary>
		static readonly Vector3[] Junction = {
			new Vector3(42, -200), new Vector3(15, -154), new Vector3(144, -133), new Vector3(242, 10), new Vector3(167, -3),
			new Vector3(74, -46), new Vector3(-39, -72), new Vector3(-123, -131), new Vector3(-253, -99), new Vector3(-218, 78),
			new Vector3(-215, 9), new Vector3(-110, -8), new Vector3(-51, 75), new Vector3(14, 24), new Vector3(115, 72),
			new Vector3(128, 153) };

		void Build()
		{
			Root("Puzzle2", "PuzzleContainer");
			GameObject tunnels = Art.Child(root, "Tunnels", Vector3.zero);
			GameObject script = Art.Child(root, "PuzzleScript", Vector3.zero);
			script.tag = "PuzzleScript";
			puzzle = script.AddComponent<Puzzle2>();
			puzzle.main = root;
			play = script.AddComponent<P2OnPlay>();
			queen = Art.Child(tunnels, "Queen", Junction[0]);
			Art.Animated(queen, "QueenWalk/4//loop");
			play.queen = queen;
			play.antGroup = tunnels;
			play._antsFollowDelay = 0.2f;
			counter = Art.Child(root, "Counter", new Vector3(300, 250, 0));
			counter.AddComponent<tk2dTextMesh>();
			play.textMesh = counter;
			GameObject rockFall = Art.Child(root, "RocksCollapse", Vector3.zero);
			rocks = Art.Movie(rockFall, 30, GAFWrapMode.Once, 10);
			play.rocksCollapse = rockFall;

			// P2OnPlay's fields arrow0 to arrow15 and ant1 to ant14 are set by name. A missing
			// name makes GetField return null and SetValue throw.
			var markers = typeof(P2OnPlay);
			// n runs 0 to 15, so Junction must hold 16 entries. Every junction's marker is stored
			// as arrowN, including 0 and 15.
			for (int n = 0; n <= 15; n++)
			{
				GameObject marker = Art.Child(tunnels, "Marker" + n, Junction[n]);
				markers.GetField("arrow" + n).SetValue(play, marker);
				// The hill (0) and the way out (15) get only a marker, with no ant or arrow.
				if (n < 1 || n > 14) continue;
				GameObject ant = Art.Child(tunnels, "Ant" + n, Junction[n]);
				ant.AddComponent<tk2dSprite>();
				Art.Child(ant, "Following", Vector3.zero).AddComponent<tk2dSprite>();
				// GetChild(0) is the Following child, the ant's only child, and its renderer
				// starts off.
				ant.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
				ant.AddComponent<AlphaTweener>();
				var tracker = ant.AddComponent<P2QueenTracker>();
				tracker.queen = queen;
				tracker.puzzleScript = script;
				markers.GetField("ant" + n).SetValue(play, ant);
				// Each arrow sits at z -1, in front of the ant and marker at z 0 on the same
				// junction.
				GameObject arrow = Art.Child(tunnels, "Arrow" + n, Junction[n] + new Vector3(0, 0, -1));
				arrow.AddComponent<tk2dSprite>();
				arrow.AddComponent<BoxCollider2D>().size = new Vector2(30, 30);
				arrows[n] = arrow.AddComponent<P2ArrowBehavior>();
				arrows[n].location = n;
				// Every arrow gets the same three directions, 120 apart.
				arrows[n].direction1 = 0;
				arrows[n].direction2 = 120;
				arrows[n].direction3 = 240;
			}

			GameObject creamClip = Art.Child(root, "Cream", new Vector3(-350, 200, 0));
			cream = Art.Movie(creamClip, 30, GAFWrapMode.Once, 10,
				"Cream_Idle", "Cream_Fail", "Cream_Reset", "Cream_Stamp", "Cream_ReadyToEat", "Cream_EatLoop", "Cream_NotEnough");
			creamClip.AddComponent<PlayAnimationAtRandomGAFGeneric>();
			var creamAnim = creamClip.AddComponent<P2CreamGAFAnim>();
			creamAnim.puzzleCamera = camera.gameObject;
			// Cream's animation is given the puzzle camera's object and a FakeBackground child of
			// the root.
			creamAnim.fakeBackground = Art.Child(root, "FakeBackground", Vector3.zero);

			// All four buttons sit at y -330: Reset at -300, Quit at -150, Skip at 0 and Solve at
			// 300. Each is passed the same 2, as Puzzle4Scene passes 4.
			solve = Button("Solve", 2, 300, -330);
			reset = Button("Reset", 2, -300, -330);
			quit = Button("Quit", 2, -150, -330);
			skip = MaskedSkip(2, 0, -330);
		}
	}
}
