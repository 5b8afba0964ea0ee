using UnityEngine;

/// <summary>
/// The ant tunnel puzzle of Scene4. Junctions 0 (the hill) to 14 hold an ant each (from 1), and 15
/// is the way out. The player turns the arrow at each junction to one of its three tunnels, then
/// lets the queen run: she follows the arrows from the hill, and each ant she reaches follows her.
/// A tunnel walked twice, or a junction with nowhere to go, collapses; reaching the way out with
/// all fifteen ants (the queen counts herself) solves the puzzle, with fewer Cream asks for more.
/// </summary>
public class Puzzle2 : MonoBehaviour
{
	//=====[ CONSTANT ]==========================================
	private const int HILL = 0;
	private const int ENDPOINT = 15;
	private const int ALL_ANTS = 15;
	private const float RESET_DELAY = 2f;
	private const float EAT_DELAY = 3f;

	/// <summary>
	/// The junctions each tunnel joins (P2OnPlay.GetRoute), by junction: three for every junction with
	/// an arrow; the hill leads only to junction 1.
	/// </summary>
	private static readonly int[][] PATHS = {
		new int[] { 1 },
		new int[] { 0, 2, 7 },
		new int[] { 1, 3, 4 },
		new int[] { 2, 4, 14 },
		new int[] { 2, 3, 5 },
		new int[] { 4, 6, 13 },
		new int[] { 5, 7, 11 },
		new int[] { 1, 6, 8 },
		new int[] { 7, 9, 10 },
		new int[] { 8, 10, 12 },
		new int[] { 8, 9, 11 },
		new int[] { 6, 10, 12 },
		new int[] { 9, 11, 13 },
		new int[] { 5, 12, 14 },
		new int[] { 3, 13, ENDPOINT }
	};

	//=====[ INSPECTOR FIELDS ]==================================
	public GameObject main;

	//=====[ EVENTS ]============================================
	public delegate void OnSkipEvent();
	public event OnSkipEvent OnSkip;

	//=====[ PRIVATE FIELDS ]====================================
	private Scene4 scene;
	private P2OnPlay queen;
	private P2CreamGAFAnim cream;
	private bool[] visited = new bool[ENDPOINT + 1];
	private bool _running;

	#region RUNTIME FUNCTIONS
	void Awake()
	{
		// Parked off screen, as the other puzzles park themselves, until Scene4 brings it to its camera.
		main.transform.position = new Vector3(0f, 3000f, main.transform.position.z);
	}

	void Start()
	{
		scene = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<InteractionBase>() as Scene4;
		queen = GetComponent<P2OnPlay>();
		cream = main.GetComponentInChildren<P2CreamGAFAnim>();
	}
	#endregion

	#region USER FUNCTIONS
	public void Begin()
	{
		foreach (P2ArrowBehavior arrow in main.GetComponentsInChildren<P2ArrowBehavior>())
		{
			arrow.Initialize();
			arrow.ShowArrow();
		}
		cream.Idle(true);

		PuzzleSkipMaskRemover psmr = main.GetComponentInChildren<PuzzleSkipMaskRemover>();
		if (psmr != null)
		{
			psmr.ResetMask();
			psmr.LiftMask();
		}
		LeanTween.delayedCall(1f, () =>
			{
				if (main != null) main.GetComponentInChildren<PuzzleGuideBehavior>().SendMessageToGuide();
			});
	}

	/// <summary>
	/// Lets the queen run from the hill; the arrows hide until the run ends.
	/// </summary>
	public void Solve()
	{
		if (_running)
		{
			return;
		}
		_running = true;
		visited = new bool[ENDPOINT + 1];
		visited[HILL] = true;

		foreach (P2ArrowBehavior arrow in main.GetComponentsInChildren<P2ArrowBehavior>())
		{
			arrow.HideArrow();
		}
		queen.MoveTo(HILL, PATHS[HILL][0]);
	}

	/// <summary>
	/// Sends the queen, and the ants, home; the arrows stay as the player turned them.
	/// </summary>
	public void Reset()
	{
		LeanTween.cancel(gameObject);
		_running = false;
		queen.Reset();
		queen.SetQueenPosition(HILL);
		visited = new bool[ENDPOINT + 1];

		foreach (P2QueenTracker ant in main.GetComponentsInChildren<P2QueenTracker>())
		{
			LeanTween.cancel(ant.gameObject);
			ant.SetToFollowQueen(false);
			ant.ReturnToOriginalPos();
		}
		foreach (P2TunnelBlocker blocker in main.GetComponentsInChildren<P2TunnelBlocker>())
		{
			blocker.Reset();
		}
		foreach (P2ArrowBehavior arrow in main.GetComponentsInChildren<P2ArrowBehavior>())
		{
			arrow.ShowArrow();
		}
		cream.Reset(true);
	}

	public void ClosePuzzle()
	{
		// Quit ends the puzzle as a failure whatever runs: the queen, the ants and a pending outcome stop.
		Reset();
		main.transform.position = new Vector3(main.transform.position.x,
												main.transform.position.y + 2000f,
												main.transform.position.z);
		main.GetComponentInChildren<PuzzleGuideBehavior>().DeactivateGuide();
		// Scene4 gives the scene camera back only after a success.
		scene.RequestSetToSceneCamera();
		scene.SetAntsPuzzleOutcome(false);
	}

	public void SkipPuzzle()
	{
		if (OnSkip != null)
		{
			OnSkip();
		}
		scene.SetAntsPuzzleOutcome(true);
	}
	#endregion

	#region QUEEN FUNCTIONS
	public int[] GetPaths(int location)
	{
		return PATHS[location];
	}

	public bool HasVisited(int position)
	{
		return visited[position];
	}

	/// <summary>
	/// Called as the queen arrives at a junction: she goes on where its arrow points. False at the way
	/// out, or where no arrow stands.
	/// </summary>
	public bool RequestMoveToNextDestination()
	{
		int current = queen.GetQueenPosition();
		visited[current] = true;

		if (!_running || current == ENDPOINT)
		{
			return false;
		}

		foreach (P2ArrowBehavior arrow in main.GetComponentsInChildren<P2ArrowBehavior>(true))
		{
			if (arrow.GetArrowLocation() == current)
			{
				queen.MoveTo(current, arrow.GetPointingDirection());
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The tunnel collapsed: Cream is let down, and the puzzle starts over.
	/// </summary>
	public void DeadEnd()
	{
		_running = false;
		cream.Fail();
		LeanTween.delayedCall(gameObject, RESET_DELAY, Reset);
	}

	public void Solved(int antsCaught)
	{
		_running = false;

		if (antsCaught < ALL_ANTS)
		{
			cream.NotEnough();
			LeanTween.delayedCall(gameObject, RESET_DELAY, Reset);
			return;
		}

		cream.GetReadyToEat();
		cream.EatAnts();
		foreach (P2QueenTracker ant in main.GetComponentsInChildren<P2QueenTracker>())
		{
			ant.StopAnimation();
		}
		FindObjectOfType<Settings>().RewardAchievement("ACH2_04");
		LeanTween.delayedCall(gameObject, EAT_DELAY, () => scene.SetAntsPuzzleOutcome(true));
	}
	#endregion
}
