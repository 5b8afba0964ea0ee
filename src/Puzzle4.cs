/*
 * Builds and runs a 7×7 pipe puzzle. Awake lays out 49 pipes from three prefab types, and Begin
 * traces water from cell 43 by following each pipe's waypoints. Solve reports an outcome to Scene5
 * from the pressure last given to SetPressureTo. Cells are numbered 1 to 49 row by row from the
 * top left, and puzzleBox holds cell p at index p - 1. P4PipeList collects the pipes the water
 * passes through.
 */
using UnityEngine;

public class Puzzle4 : MonoBehaviour
{
	//=====[ CONSTANT ]==========================================
	private const int startingPosition = 43;
	public const int EndingPosition = 7;
	private const int MAX_ROWS = 7;
	private const int MAX_COLS = 7;
	
	/// <summary>
	/// Directions are numbered clockwise from up; GetReceivingPointOf maps each to its opposite.
	/// </summary>
	public const int UP 		= 1;
	public const int RIGHT 		= 2;
	public const int DOWN 		= 3;
	public const int LEFT 		= 4;
	/// <summary>
	/// Returned by GetWaterDestination as the direction when water leaves through the top row, as
	/// opposed to -1 for any other border.
	/// </summary>
	public const int UP_FINAL 	= -2;
	
	public const int TYPE_ONE 	= 1;
	public const int TYPE_TWO 	= 2;
	public const int TYPE_THREE = 3;
	public const float BASE_PRESSURE = 80f;
	
	private const int WHITE_ZONE = 0;
	private const int GREEN_ZONE = 1;
	private const int RED_ZONE 	 = 2;

	//=====[ INSPECTOR FIELDS ]==================================
	public GameObject main;
	public GameObject pipePrefabT1;
	public GameObject pipePrefabT2;
	public GameObject pipePrefabT3;
	public GameObject pipeParent;
	public GameObject pressureNeedle;
	public GameObject solveButton;

	//=====[ PRIVATE FIELDS ]====================================
	private Scene5 scene;
	private GameObject[] puzzleBox;
	private Vector3 mainPos;
	private float _colStartPos 	= -270f;
	private float _rowStartPos 	= 217f;
	private const float ROW_DISTANCE = 60f;
	private const float COL_DISTANCE = 60.5f;
	private P4PipeList flowPipes;
	private float currentPressure;
	private float currentRotation;

	#region RUNTIME FUNCTIONS
	void Awake()
	{	
		// get components and game objects
		scene 					= GameObject.FindGameObjectWithTag("StageMaster").GetComponent<InteractionBase>() as Scene5;
		// mainPos is read after this move, and CreatePipe offsets every pipe from it.
		main.transform.position = new Vector3(0f, 3000f, main.transform.position.z);
		mainPos 				= main.transform.localPosition;
		flowPipes 				= GetComponent<P4PipeList>();

		// initialize puzzle box
		puzzleBox = new GameObject[49];
		// p is the 1-based cell number. The listed cells get the type-three or type-two prefab and
		// the rest get type one. CreatePipe fills the first empty slot, so index i ends up holding
		// cell i + 1.
		for (int i = 0; i < puzzleBox.Length; i++) 
		{
			int p = i + 1;
			
			if (p == 17 || p == 18 || p == 19 || p == 24 || p == 25 || p == 33 || p == 42 || p == 45)
			{
				CreatePipe(i + 1, Puzzle4.TYPE_THREE);
			}
			else if (p == 1 || p == 4 || p == 9 || p == 12 || p == 26 || p == 27 || p == 32 || p == 48)
			{
				CreatePipe(i + 1, Puzzle4.TYPE_TWO);
			}
			else 
			{
				CreatePipe(i + 1, Puzzle4.TYPE_ONE);
			}
		}

		// change filter mode to Bilinear
		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear, false, true);
	}

	void Start()
	{
		// Index 42 is cell 43, row 7 column 1, and index 6 is cell 7, the top-right cell.
		flowPipes.SetStartingPipe(puzzleBox[42]);
		flowPipes.SetEndingPipe(puzzleBox[6]);
		solveButton.SetActive(false);
	}
	#endregion

	#region USER FUNCTIONS
	public void Begin()
	{
		StartChannelingWater();

		if (flowPipes.WaterHasReached(puzzleBox[42]))
		{
			AudioController.Play("P4_Pipe2WaterflowLoop");
		}

		pressureNeedle.GetComponent<tk2dSpriteAnimator>().Play();
		PuzzleSkipMaskRemover psmr = main.GetComponentInChildren<PuzzleSkipMaskRemover>();
		if (psmr != null)
		{
			psmr.ResetMask();
			psmr.LiftMask();
		}
		// main is checked because the object may have been destroyed during the one-second delay.
		LeanTween.delayedCall(1f, () =>
			{
				if (main != null) main.GetComponentInChildren<PuzzleGuideBehavior>().SendMessageToGuide();
			});
	}

	public void ClosePuzzle()
	{
		main.transform.position = new Vector3(main.transform.position.x, 
												main.transform.position.y + 2000f,
												main.transform.position.z);
		scene.SetPipePuzzleOutcome(Scene5.NO_WATER);
		main.GetComponentInChildren<PuzzleGuideBehavior>().DeactivateGuide();
	}

	public void SkipPuzzle()
	{
		scene.SetPipePuzzleOutcome(Scene5.NORMAL_PRESSURE);
	}

	public void Reset()
	{
		// Every pipe gets a random rotation and loses its water before the flow list, needle and
		// solve button are reset; Begin has to run again to retrace the water.
		for (int i = 0; i < puzzleBox.Length; i++) 
		{
			P4PipeBehavior pb = puzzleBox[i].GetComponent<P4PipeBehavior>();
			pb.SetQuadrantRandomly();
			pb.StopWaterFlow();
			pb.WaterSource = 0;
		}

		flowPipes.Initialize();
		SetPressureTo(0f);
		solveButton.SetActive(false);
	}

	public void Solve()
	{
		// The outcome depends only on the stored pressure, not on the pipes themselves.
		switch (GetPressureZone(currentPressure))
		{
		case WHITE_ZONE:
			scene.SetPipePuzzleOutcome(Scene5.NO_WATER);
			break;
		case GREEN_ZONE:
			scene.SetPipePuzzleOutcome(Scene5.NORMAL_PRESSURE);
			break;
		case RED_ZONE:
			scene.SetPipePuzzleOutcome(Scene5.HIGH_PRESSURE);
			break;
		default:
			CustomLogger.Log("[Puzzle4.cs]: Solve() could not resolve the puzzle outcome.");
			break;
		}
	}
	#endregion

	#region DEVELOPER FUNCTIONS
	/// <summary>
	/// The start pipe in cell 43 is fed from the left, so its quadrant must be UP or LEFT for the
	/// trace to go on. It is added to the flow list here, and the trace then enters cell 43
	/// travelling RIGHT. GetNextPipe skips re-adding it. Any other quadrant stops its flow and logs
	/// a failure.
	/// </summary>
	public void StartChannelingWater()
	{
		P4PipeBehavior pb = puzzleBox[42].GetComponent<P4PipeBehavior>();
		pb.Connected = true;
		pb.WaterSource = Puzzle4.LEFT;
		int pipeQuad = pb.GetQuadrant();

		if (pipeQuad == Puzzle4.UP || pipeQuad == Puzzle4.LEFT)
		{
			flowPipes.AddPipe(puzzleBox[42]);
			GetNextPipe(startingPosition, Puzzle4.RIGHT);
		}
		else
		{
			pb.StopWaterFlow();
			CustomLogger.Log("[Solve()]: Waterflow stopped at position: " + startingPosition + ". Failed.");
		}
	}

	private void CreatePipe(int position, int type)
	{
		GameObject pipe = null;
		// x is column × 60.5 + x0 and y is y0 − row × 60, one unit in front of main. For example,
		// cell 43 (row 7, column 1) lands at mainPos.x − 209.5, mainPos.y − 203. A type outside
		// 1–3 creates nothing.
		float x0 = _colStartPos + mainPos.x;
		float y0 = _rowStartPos + mainPos.y;

		switch (type)
		{
		case 1: pipe = Instantiate(pipePrefabT1, 
									new Vector3(GetColumn(position) * COL_DISTANCE + x0, 
												y0 - GetRow(position) * ROW_DISTANCE, 
												mainPos.z - 1f), 
									Quaternion.identity) as GameObject;
			break;
		case 2: pipe = Instantiate(pipePrefabT2, 
									new Vector3(GetColumn(position) * COL_DISTANCE + x0, 
												y0 - GetRow(position) * ROW_DISTANCE, 
												mainPos.z - 1f), 
									Quaternion.identity) as GameObject;
			break;
		case 3: pipe = Instantiate(pipePrefabT3, 
									new Vector3(GetColumn(position) * COL_DISTANCE + x0,
												y0 - GetRow(position) * ROW_DISTANCE, 
												mainPos.z - 1f), 
									Quaternion.identity) as GameObject;
			break;
		}

		if (pipe == null) return;

		// add to Game Object holder
		pipe.transform.parent = pipeParent.transform;
		
		// set position to cache last position
		pipe.GetComponent<P4PipeBehavior>().pipeLocation = position; 
		
		// add to puzzle box
		for (int i = 0; i < puzzleBox.Length; i++) 
		{
			if (puzzleBox[i] == null)
			{
				puzzleBox[i] = pipe;
				break;
			}
		}
	}

	private int GetRow(int position)
	{
		// returns the row of the given position
		int maxPos = 0;
		// The row is the first i with position ≤ 7i, so cells 1–7 are row 1 and 43–49 are row 7;
		// anything above 49 logs a warning and returns 0.
		for (int i = 1; i <= MAX_ROWS; i++)
		{
			maxPos = MAX_COLS * i;
			if (position <= maxPos) return i;
		}

		CustomLogger.Log("[Puzzle4.cs] Warning: Returning invalid row from GetRow().");
		return 0;
	}

	private int GetColumn(int position)
	{
		// returns the column of the given position
		int mod = position % MAX_COLS;

		// Gives a 1-based column, with multiples of 7 mapped to 7 instead of 0: 43 % 7 = 1 gives
		// column 1, and 49 % 7 = 0 gives column 7.
		if (mod == 0) 
		{
			return MAX_COLS;
		}
		else
		{
			return mod;
		}
	}

	/// <summary>
	/// Recursive trace where position is the cell being entered and prevWaterDirection is the way
	/// the water travels. It stops when the pipe doesn't open toward the incoming water, or when
	/// the exit would leave the grid. Otherwise the pipe is marked connected, records its entry
	/// side, joins the flow list, and the call recurses once per pipe reached.
	/// </summary>
	public void GetNextPipe(int position, int prevWaterDirection)
	{
		int nextPos = 0;
		int nextDest = 0;
		
		if (!FlowingPathsMatch(position, prevWaterDirection))
		{
			return;
		}
		else
		{
			P4PipeBehavior pb = puzzleBox[position - 1].GetComponent<P4PipeBehavior>();
			pb.Connected = true;
			int receivePoint = GetReceivingPointOf(prevWaterDirection);
			int waypointA = pb.GetWaypointA();
			int waypointB = pb.GetWaypointB();
			
			// The entry side is the opposite of the travel direction; for example, water moving
			// RIGHT enters through LEFT. The other waypoint becomes the exit.
			if (receivePoint == waypointA)
			{
				nextDest = waypointB;
			}
			else
			{
				nextDest = waypointA;
			}
			
			pb.WaterSource = receivePoint;
			
			if (position != startingPosition) // exempt position == 43 (start)
			{
				flowPipes.AddPipe(puzzleBox[position - 1]);
			}
		}
		
		// Vertical neighbours differ by 7. An UP exit from cell 3 (row 1) ends the trace, while
		// from cell 10 it continues into cell 3.
		switch (nextDest)
		{
		case UP:
			if (GetRow(position) == 1)
			{
				return;
			}
			else 
			{
				nextPos = position - MAX_COLS;
			}
			break;
		case RIGHT:
			if (GetColumn(position) == MAX_COLS)
			{
				return;
			}
			else 
			{
				nextPos = position + 1;
			}
			break;
		case DOWN:
			if (GetRow(position) == MAX_ROWS)
			{
				return;
			}
			else 
			{
				nextPos = position + MAX_COLS;
			}
			break;
		case LEFT:
			if (GetColumn(position) == 1)
			{
				return;
			}
			else 
			{
				nextPos = position - 1;
			}
			break;
		}
		
		GetNextPipe(nextPos, nextDest);
	}

	public int[] GetWaterDestination(int lastPipePosition)
	{
		// a containter for position information
		// [0] = position
		// [1] = direction
		int nextPos = 0;
		int nextDest = 0;

		P4PipeBehavior pb = puzzleBox[lastPipePosition - 1].GetComponent<P4PipeBehavior>();
		// Unlike GetNextPipe, this takes the exit straight from the pipe's quadrant. Cell 7 with
		// quadrant UP gives {-1, -2}, and cell 10 with quadrant LEFT gives {9, 4}. A quadrant
		// outside 1–4 falls through both switches and returns {0, 0}.
		switch (pb.GetQuadrant())
		{
		case 1: nextDest = UP;
			break;
		case 2: nextDest = RIGHT;
			break;
		case 3: nextDest = DOWN;
			break;
		case 4: nextDest = LEFT;
			break;
		}

		switch (nextDest)
		{
		case UP:
			if (GetRow(lastPipePosition) == 1)
			{
				return new int[]{-1, UP_FINAL};
			}
			else 
			{
				nextPos = lastPipePosition - MAX_COLS;
			}
			break;
		case RIGHT:
			if (GetColumn(lastPipePosition) == MAX_COLS)
			{
				return new int[]{-1, -1};
			}
			else 
			{
				nextPos = lastPipePosition + 1;
			}
			break;
		case DOWN:
			if (GetRow(lastPipePosition) == MAX_ROWS)
			{
				return new int[]{-1, -1};
			}
			else 
			{
				nextPos = lastPipePosition + MAX_COLS;
			}
			break;
		case LEFT:
			if (GetColumn(lastPipePosition) == 1)
			{
				return new int[]{-1, -1};
			}
			else 
			{
				nextPos = lastPipePosition - 1;
			}
			break;
		}

		return new int[]{nextPos, nextDest};
	}

	public bool FlowingPathsMatch(int currentPos, int prevWaypoint)
	{
		// Each waypoint is turned into the direction water must travel to enter through it. A pipe
		// with waypoints LEFT and UP therefore accepts water moving RIGHT or DOWN.
		int waypointA = GetReceivingPointOf(puzzleBox[currentPos - 1].GetComponent<P4PipeBehavior>().GetWaypointA());
		int waypointB = GetReceivingPointOf(puzzleBox[currentPos - 1].GetComponent<P4PipeBehavior>().GetWaypointB());

		if (prevWaypoint == waypointA || prevWaypoint == waypointB)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public int GetReceivingPointOf(int waterDirection)
	{
		// Anything outside 1–4 logs an error and returns -1, which matches no direction.
		switch (waterDirection) // sending point
		{
		case Puzzle4.UP: return Puzzle4.DOWN;
		case Puzzle4.RIGHT: return Puzzle4.LEFT;		
		case Puzzle4.DOWN: return Puzzle4.UP;		
		case Puzzle4.LEFT: return Puzzle4.RIGHT;
		default:
			CustomLogger.Log("[Puzzle4.cs] Error: GetReceivingPointOf(waterDirection) failed to return correctly.");
			return -1;
		}
	}

	public void SetPressureTo(float pressure)
	{
		currentPressure = pressure;
		// Both meter sounds are stopped with a 0.4 s fade before the matching one is started.
		AudioController.Stop("P4_PuzzleGreenMeter", 0.4f);
		AudioController.Stop("P4_PuzzleRedMeter", 0.4f);
		if (pressure == 0f)
		{
			RotatePressureArm(0f);
		}
		else
		{
			switch (GetPressureZone(pressure))
			{
			case WHITE_ZONE:
				// White-zone angles scale at 360° per 150, so 30 gives 72°; green and red use
				// fixed angles of 165° and 200°.
				RotatePressureArm((pressure / 150f) * 360f);
				AudioController.Play("P4_PuzzleGreenMeter");
				break;
			case GREEN_ZONE:
				RotatePressureArm(165f);
				AudioController.Play("P4_PuzzleGreenMeter");
				break;
			case RED_ZONE:
				RotatePressureArm(200f);
				AudioController.Play("P4_PuzzleRedMeter");
				break;
			default:
				break;
			}
		}
	}

	private void RotatePressureArm(float degree)
	{
		// currentRotation holds the last target angle, not the needle's live angle. With no tween
		// running, the needle turns by the difference, so 72° to 165° turns a further 93°. A
		// running tween is cancelled and replaced by a tween to the absolute angle, because a
		// relative turn from a half-finished position would miss the target. Angles are applied
		// negated about z.
		float dif = degree - currentRotation;
		currentRotation = degree;

		if (LeanTween.isTweening(pressureNeedle))
		{
			LeanTween.cancel(pressureNeedle);
			LeanTween.rotateLocal(pressureNeedle, new Vector3(0f, 0f, -degree), 0.5f).setEase(LeanTweenType.easeOutQuad);
		}
		else
		{
			LeanTween.rotateAround(pressureNeedle, Vector3.forward, -dif, 0.5f).setEase(LeanTweenType.easeOutQuad);
		}
	}

	private int GetPressureZone(float pascal)
	{
		// 42–50 inclusive is green and 51 and up is red. Everything else is white, including
		// negatives and fractions between bands such as 41.5 or 50.5.
		if (pascal >= 42 && pascal <= 50)
		{
			return 1;
		}
		else if (pascal >= 51)
		{
			return 2;
		}
		return 0; // 0 - 41
	}

	public void SolveButton(bool enable)
	{
		solveButton.SetActive(enable);
	}

	public void MuteAllPuzzleSFX()
	{
		flowPipes.EndSoundEffects();
		FindObjectOfType<P4PipeBehavior>().EndSoundEffects();
		AudioController.Stop("P4_PuzzleGreenMeter", 0.4f);
		AudioController.Stop("P4_PuzzleRedMeter", 0.4f);
	}
	#endregion
}
