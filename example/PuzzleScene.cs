using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// What every puzzle scene holds: a root with the puzzle's own camera (off until the stage switches
	/// to it), the guide, and the buttons, Skip under its mask. Puzzles lie at depth -10, the stage
	/// camera's own depth, and their camera sits 10 behind them.
	/// </summary>
	public abstract class PuzzleScene
	{
		public GameObject root, guide;
		public Camera camera;

		protected GameObject Root(string name, string tag)
		{
			root = new GameObject(name) { tag = tag };
			root.transform.position = new Vector3(0, 0, -10);
			GameObject cam = Art.Child(root, "PuzzleCamera", new Vector3(0, 20, -10));
			camera = cam.AddComponent<Camera>();
			camera.orthographicSize = 384;
			camera.enabled = false;
			cam.AddComponent<AudioListener>().enabled = false;
			cam.AddComponent<tk2dCamera>();
			guide = Art.Child(root, "Guide", new Vector3(400, -330, 0));
			Art.Movie(guide, 30, GAFWrapMode.Once, 10);
			guide.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
			guide.AddComponent<PuzzleGuideBehavior>().cam = camera;
			return root;
		}

		protected GameObject Button(string name, int puzzleID, float x, float y)
		{
			GameObject button = Art.Child(root, name, new Vector3(x, y, 0));
			button.AddComponent<tk2dSprite>();
			button.AddComponent<BoxCollider2D>().size = new Vector2(80, 60);
			button.AddComponent<PuzzleButtonBehavior>().puzzleID = puzzleID;
			return button;
		}

		/// <summary>Skip starts masked: its collider comes on when the mask has lifted.</summary>
		protected GameObject MaskedSkip(int puzzleID, float x, float y)
		{
			GameObject skip = Button("Skip", puzzleID, x, y);
			skip.GetComponent<BoxCollider2D>().enabled = false;
			Art.Child(skip, "Mask", Vector3.zero).AddComponent<PuzzleSkipMaskRemover>()._waitTime = 1f;
			return skip;
		}
	}

	/// <summary>
	/// Puzzle1, "Make Way": a 6x4 grid of pieces (eggs, a beer, chicks, the big egg) to slide until
	/// the big egg reaches the bottom; Chicky watches. Loaded beside Scene3.
	/// </summary>
	public class Puzzle1Scene : PuzzleScene
	{
		public Puzzle1 puzzle;
		public GameObject reset, quit, skip, info;

		public static Puzzle1Scene Register()
		{
			var s = new Puzzle1Scene();
			EngineHost.RegisterScene("Puzzle1", s.Build);
			return s;
		}

		/// <summary>A piece: its GAF clip holds a sequence per move, idle and fade; its collider sits on its pivot.</summary>
		static Object Piece(int type, int variation)
		{
			return EngineHost.MakePrefab(() =>
			{
				string prefix = "T" + type + "V" + variation;
				var piece = new GameObject(prefix);
				piece.AddComponent<tk2dSprite>();
				var names = new System.Collections.Generic.List<string>();
				foreach (string move in new[] { "_Up", "_Right", "_Down", "_Left", "_Idle" })
				{
					names.Add(prefix + move);
					if (type == 3) { names.Add(prefix + move + "_FLeft"); names.Add(prefix + move + "_FRight"); }
				}
				names.Add(prefix + "_Fade");
				Art.Movie(piece, 30, GAFWrapMode.Loop, 3, names.ToArray());
				piece.AddComponent<BoxCollider2D>().size = new Vector2(30, 30);
				piece.AddComponent<PlayAnimationAtRandomGAF>().directionSensitive = true;
				return piece;
			});
		}

		void Build()
		{
			Root("Puzzle1", "PuzzleContainer");
			puzzle = root.AddComponent<Puzzle1>();
			puzzle.main = root;
			puzzle.chicky = Art.Child(root, "Chicky", new Vector3(350, 100, 0));
			Art.Animated(puzzle.chicky, "Idle/4", "Idle2/4", "Reject/5");
			puzzle.PrefabT1 = Piece(1, 1);
			puzzle.PrefabT1_V2 = Piece(1, 2);
			puzzle.PrefabT1_V3 = Piece(1, 3);
			puzzle.PrefabT1_V4 = Piece(1, 4);
			puzzle.PrefabT2 = Piece(2, 1);
			puzzle.PrefabT3 = Piece(3, 1);
			puzzle.PrefabT3_V2 = Piece(3, 2);
			puzzle.PrefabT3_V3 = Piece(3, 3);
			puzzle.PrefabT4 = Piece(4, 1);
			puzzle.PrefabT1_Glow = EngineHost.MakePrefab(() =>
			{
				var glow = new GameObject("Glow");
				glow.AddComponent<tk2dSprite>();
				return glow;
			});
			puzzle.UpArrow = Arrow("UpArrow");
			puzzle.RightArrow = Arrow("RightArrow");
			puzzle.DownArrow = Arrow("DownArrow");
			puzzle.LeftArrow = Arrow("LeftArrow");
			puzzle.DownArrowGlow = Arrow("DownArrowGlow");
			reset = Button("Reset", 1, -300, -330);
			quit = Button("Quit", 1, -150, -330);
			skip = MaskedSkip(1, 0, -330);
			info = Button("Info", 1, 150, -330);
		}

		GameObject Arrow(string name)
		{
			GameObject arrow = Art.Child(root, name, Vector3.zero);
			arrow.AddComponent<tk2dSprite>();
			return arrow;
		}
	}

	/// <summary>
	/// Puzzle3, the egg make-up: a tray of shells (three of each colour) to stick on the five slots of
	/// the sister's egg, the hints of each colour at the slots, and Solve once all five are filled.
	/// Loaded beside Scene3.
	/// </summary>
	public class Puzzle3Scene : PuzzleScene
	{
		public Puzzle3 puzzle;
		public GameObject solve, quit, skip, reset;
		public readonly System.Collections.Generic.Dictionary<string, GameObject[]> tray = new System.Collections.Generic.Dictionary<string, GameObject[]>();
		public static readonly string[] Colours = { "Black", "Grey", "Yellow" };

		public static Puzzle3Scene Register()
		{
			var s = new Puzzle3Scene();
			EngineHost.RegisterScene("Puzzle3", s.Build);
			return s;
		}

		/// <summary>Where slot 1..5 is on the egg, relative to the puzzle.</summary>
		public static Vector3 Slot(int position) { return new Vector3(-200 + 80 * position, 100, 0); }

		void Build()
		{
			Root("MakeupPuzzle", "Untagged");
			puzzle = root.AddComponent<Puzzle3>();
			puzzle.main = root;
			solve = Button("Solve", 3, 300, -200);
			puzzle.solveButton = solve;
			quit = Button("Quit", 3, -150, -330);
			reset = Button("Reset", 3, -300, -330);
			skip = MaskedSkip(3, 0, -330);
			puzzle.skipButton = skip;

			GameObject trayRoot = Art.Child(root, "MakeupShells", Vector3.zero);
			puzzle.makeupShells = trayRoot.transform;
			for (int c = 0; c < Colours.Length; c++)
			{
				var shells = new GameObject[3];
				for (int i = 0; i < 3; i++)
				{
					shells[i] = Art.Child(trayRoot, Colours[c] + "Shell" + i, new Vector3(-300 + 60 * (c * 3 + i), -150, 0));
					shells[i].AddComponent<tk2dSprite>();
					shells[i].AddComponent<CircleCollider2D>().radius = 20;
					shells[i].AddComponent<P3ItemBehavior>().shellColor = Colours[c];
				}
				tray[Colours[c]] = shells;
				GameObject group = Art.Child(root, Colours[c] + "StickShells", Vector3.zero);
				for (int position = 1; position <= 5; position++)
				{
					GameObject stick = Art.Child(group, Colours[c] + "Stick" + position, Slot(position));
					stick.AddComponent<tk2dSprite>();
					stick.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
					stick.AddComponent<P3StickShellBehavior>().position = position;
				}
				if (c == 0) puzzle.blackStickShells = group.transform;
				else if (c == 1) puzzle.greyStickShells = group.transform;
				else puzzle.yellowStickShells = group.transform;
			}
		}
	}
}
