/*
 * Moves the queen between numbered locations 0 to 15 for Puzzle2, where 0 is the hill and 15 the
 * exit. Each move looks up the route joining two locations and takes that route's four fixed
 * waypoints. It orders them from the end nearest the queen and tweens her along a spline to the
 * destination's marker. The tunnel array records which of the 22 routes have been used, and
 * reusing one is a dead end. When a move finishes, Puzzle2 is asked whether to continue; if not,
 * this reports a dead end or a solve with the ant count. Ants flagged to follow then trace the
 * same curve through the OnFollowQueen event.
 */
using UnityEngine;

public class P2OnPlay : MonoBehaviour {
	private const int USED = 1;
	private const int UNUSED = 0;
	/// <summary>
	/// Used both as the exit's location number and, in GetRoute, as the route number linking 9 and
	/// 12.
	/// </summary>
	private const int ENDPOINT = 15;
	public delegate void OnFollowQueenEvent(Vector3[] curve);
	/// <summary>
	/// Raised _antsFollowDelay seconds after a move from any location but the hill, carrying the
	/// queen's curve so following ants trace the same path.
	/// </summary>
	public event OnFollowQueenEvent OnFollowQueen;
	public GameObject textMesh;
	public GameObject queen;
	public GameObject antGroup;
	public GameObject rocksCollapse;
	/// <summary>
	/// Set to the start of a move and changed to the destination only once the route is accepted.
	/// </summary>
	public int currentPos;
	public float _antsFollowDelay;
	/** Ants in the Puzzle that the Queen will interact with **/
	public GameObject ant1;
	public GameObject ant2;
	public GameObject ant3;
	public GameObject ant4;
	public GameObject ant5;
	public GameObject ant6;
	public GameObject ant7;
	public GameObject ant8;
	public GameObject ant9;
	public GameObject ant10;
	public GameObject ant11;
	public GameObject ant12;
	public GameObject ant13;
	public GameObject ant14;
	/** End Ants **/
	/** Paths of the Puzzle **/
	public GameObject arrow0;
	public GameObject arrow1;
	public GameObject arrow2;
	public GameObject arrow3;
	public GameObject arrow4;
	public GameObject arrow5;
	public GameObject arrow6;
	public GameObject arrow7;
	public GameObject arrow8;
	public GameObject arrow9;
	public GameObject arrow10;
	public GameObject arrow11;
	public GameObject arrow12;
	public GameObject arrow13;
	public GameObject arrow14;
	public GameObject arrow15;
	/** End Paths **/
	private tk2dSpriteAnimator queenAnim;
	private Puzzle2 puzzleScript;
	private Vector3 queenOriginalPos;
	/// <summary>
	/// Starts at 1 to match the "1 / 15" label that Reset writes.
	/// </summary>
	private int _antsCaught = 1;
	/// <summary>
	/// One slot per route number 0 to 21, marked USED once the queen travels that route.
	/// </summary>
	private int[] tunnel = new int[22];

	#region MonoBehaviour Methods
	/// <summary>
	/// Captures the queen's starting position before Reset, which puts her back there.
	/// </summary>
	private void Start () {
		puzzleScript = GetComponent<Puzzle2>();
		queenAnim = queen.GetComponent<tk2dSpriteAnimator>();
		queenOriginalPos = queen.transform.localPosition;
		Reset();
	}
	#endregion

	#region Public Methods
	
	/// <summary>
	/// Clears all per-attempt state: the ant counter and its label, the rock-collapse clip back to
	/// frame 0, any running queen tween and her position, and every tunnel slot.
	/// </summary>
	public void Reset(){
		_antsCaught = 1;
		textMesh.GetComponent<tk2dTextMesh>().text = "1 / 15";
		rocksCollapse.GetComponent<GAFMovieClip>().gotoAndStop(0);
		if (LeanTween.isTweening(queen)) {
			LeanTween.cancel(queen);
		}
		queen.transform.localPosition = queenOriginalPos;
		for (int i = 0; i < tunnel.Length; i++) {
			tunnel[i] = UNUSED;
		}
	}
	
	public void MoveTo(int current, int destination) { //call from outside if users want force the queen move
		MoveQueenThroughTunnel(current, destination);
	}
	
	public int GetQueenPosition() {
		return currentPos;
	}
	
	public void SetQueenPosition(int position){
		currentPos = position;
	}
	
	/**
	Gets the route number from the provided source and destination
	**/
	private int GetRoute(int current, int destination) {
		// Pairs are symmetric: GetRoute(a, b) and GetRoute(b, a) give the same route, so one
		// waypoint list serves both directions. For example, 2 to 4 and 4 to 2 both give 20. Any
		// pair not listed, including a location paired with itself, falls through to -1.
		switch (current) {
		// From the hill only junction 1 is reached, by route 0.
		case 0:
			if (destination == 1) {
				return 0;
			}
			break;
		case 1:
			if (destination == 0) {
				return 0;
			}
			if (destination == 2) {
				return 1;
			}
			if (destination == 7) {
				return 18;
			}
			break;
		case 2:
			if (destination == 1) {
				return 1;
			}
			if (destination == 3) {
				return 2;
			}
			if (destination == 4) {
				return 20;
			}
			break;
		case 3:
			if (destination == 2) {
				return 2;
			}
			if (destination == 4) {
				return 3;
			}
			if (destination == 14) {
				return 14;
			}
			break;
		case 4:
			if (destination == 2) {
				return 20;
			}
			if (destination == 3) {
				return 3;
			}
			if (destination == 5) {
				return 4;
			}
			break;
		case 5:
			if (destination == 4) {
				return 4;
			}
			if (destination == 6) {
				return 5;
			}
			if (destination == 13) {
				return 19;
			}
			break;
		case 6:
			if (destination == 5) {
				return 5;
			}
			if (destination == 7) {
				return 6;
			}
			if (destination == 11) {
				return 17;
			}
			break;
		case 7:
			if (destination == 1) {
				return 18;
			}
			if (destination == 6) {
				return 6;
			}
			if (destination == 8) {
				return 7;
			}
			break;
		case 8:
			if (destination == 7) {
				return 7;
			}
			if (destination == 9) {
				return 8;
			}
			if (destination == 10) {
				return 16;
			}
			break;
		case 9:
			if (destination == 8) {
				return 8;
			}
			if (destination == 10) {
				return 9;
			}
			if (destination == 12) {
				return ENDPOINT;
			}
			break;
		case 10:
			if (destination == 8) {
				return 16;
			}
			if (destination == 9) {
				return 9;
			}
			if (destination == 11) {
				return 10;
			}
			break;
		case 11:
			if (destination == 6) {
				return 17;
			}
			if (destination == 10) {
				return 10;
			}
			if (destination == 12) {
				return 11;
			}
			break;
		case 12:
			if (destination == 9) {
				return ENDPOINT;
			}
			if (destination == 11) {
				return 11;
			}
			if (destination == 13) {
				return 12;
			}
			break;
		case 13:
			if (destination == 5) {
				return 19;
			}
			if (destination == 12) {
				return 12;
			}
			if (destination == 14) {
				return 13;
			}
			break;
		case 14:
			if (destination == 3) {
				return 14;
			}
			if (destination == 13) {
				return 13;
			}
			// Only location 14 reaches the exit, by route 21.
			if (destination == ENDPOINT) {
				return 21;
			}
			break;
		default:
			break;
		}
		return -1;
	}
	
	/**
	Moves the queen from the specified source to the specified destination
	If the path is blocked, then the queen will stop her movement
	and the player will receive negative feedback from the puzzle
	**/
	private void MoveQueenThroughTunnel(int startPoint, int destination){
		// Ant already standing at the destination; once the move ends it takes on the queen's
		// final orientation.
		Transform nextAnt = null;
		bool _newAntFound = false;
		if (GetAntAtPosition(destination) != null) {
			nextAnt = GetAntAtPosition(destination).transform;
		}
		Vector3[] pathCoords = null;
		// Start of the spline; the queen's z is also reused for every waypoint.
		Vector3 originalPos = queen.transform.localPosition;
		// The target is the destination's path marker, flattened to z 0.
		Vector3 destinationPos = GetAntPosition(destination).transform.localPosition;
		destinationPos.z = 0f;
		int route = GetRoute(startPoint, destination);
		// currentPos stays at the start until the route is accepted, so a blocked route plays the
		// collapse at the start point.
		currentPos = startPoint;
		
		// Each route stores four waypoints in one fixed direction; the ordering step below
		// reverses them when the queen enters from the other end.
		switch (route) {
		case 0:
			pathCoords = new Vector3[]{new Vector3(42, -188, originalPos.z), 
				new Vector3(48, -179, originalPos.z), 
				new Vector3(48, -162, originalPos.z), 
				new Vector3(15, -154, originalPos.z), 
			};
			break;
		case 1:
			pathCoords = new Vector3[]{new Vector3(79, -160, originalPos.z),
				new Vector3(113, -156, originalPos.z),
				new Vector3(125, -143, originalPos.z),
				new Vector3(144, -133, originalPos.z),
			};
			break;
		case 2:
			pathCoords = new Vector3[]{new Vector3(207, -106, originalPos.z),
				new Vector3(261, -71, originalPos.z),
				new Vector3(269, -20, originalPos.z),
				new Vector3(242, 10, originalPos.z),
			};
			break;
		case 3:
			pathCoords = new Vector3[]{new Vector3(204, 16, originalPos.z),
				new Vector3(196, 8, originalPos.z),
				new Vector3(183, -1, originalPos.z),
				new Vector3(167, -3, originalPos.z)
			};
			break;
		case 4:
			pathCoords = new Vector3[]{new Vector3(106, -5, originalPos.z),
				new Vector3(95, -20, originalPos.z),
				new Vector3(81, -31, originalPos.z),
				new Vector3(74, -46, originalPos.z)
			};
			break;
		case 5:
			pathCoords = new Vector3[]{new Vector3(20, -53, originalPos.z),
				new Vector3(1, -63, originalPos.z),
				new Vector3(-21, -64, originalPos.z),
				new Vector3(-39, -72, originalPos.z),
			};
			break;
		case 6:
			pathCoords = new Vector3[]{new Vector3(-85, -84, originalPos.z),
				new Vector3(-102, -105, originalPos.z),
				new Vector3(-125, -118, originalPos.z),
				new Vector3(-123, -131, originalPos.z),
			};
			break;
		case 7:
			pathCoords = new Vector3[]{new Vector3(-162, -147, originalPos.z),
				new Vector3(-198, -137, originalPos.z),
				new Vector3(-226, -114, originalPos.z),
				new Vector3(-253, -99, originalPos.z),
			};
			break;
		case 8:
			pathCoords = new Vector3[]{new Vector3(-272, -51, originalPos.z),
				new Vector3(-274, 4, originalPos.z),
				new Vector3(-252, 51, originalPos.z),
				new Vector3(-218, 78, originalPos.z),
			};
			break;
		case 9:
			pathCoords = new Vector3[]{new Vector3(-185f, 65f, originalPos.z),
				new Vector3(-193, 44, originalPos.z),
				new Vector3(-214, 27, originalPos.z),
				new Vector3(-215, 9, originalPos.z)
			};
			break;
		case 10:
			pathCoords = new Vector3[]{new Vector3(-171, -13, originalPos.z),
				new Vector3(-152, -20, originalPos.z),
				new Vector3(-131, -18, originalPos.z),
				new Vector3(-110, -8, originalPos.z),
			};
			break;
		case 11:
			pathCoords = new Vector3[]{new Vector3(-70, 7, originalPos.z),
				new Vector3(-65, 30, originalPos.z),
				new Vector3(-53, 47, originalPos.z),
				new Vector3(-51, 75, originalPos.z)
			};
			break;
		case 12:
			pathCoords = new Vector3[]{new Vector3(-7, 72, originalPos.z),
				new Vector3(-4, 54, originalPos.z),
				new Vector3(7, 37, originalPos.z),
				new Vector3(14, 24, originalPos.z)
			};
			break;
		case 13:
			pathCoords = new Vector3[]{new Vector3(61, 26, originalPos.z),
				new Vector3(73, 46, originalPos.z),
				new Vector3(100, 60, originalPos.z),
				new Vector3(115, 72, originalPos.z)
			};
			break;
		case 14:
			pathCoords = new Vector3[]{new Vector3(165, 76, originalPos.z),
				new Vector3(199, 72, originalPos.z),
				new Vector3(215, 63, originalPos.z),
				new Vector3(227, 46, originalPos.z),
			};
			break;
		case 15:
			pathCoords = new Vector3[]{new Vector3(-151, 84, originalPos.z),
				new Vector3(-120, 80, originalPos.z),
				new Vector3(-95, 88, originalPos.z),
				new Vector3(-63, 83, originalPos.z),
			};
			break;
		case 16:
			pathCoords = new Vector3[]{new Vector3(-194, -21, originalPos.z),
				new Vector3(-200, -40, originalPos.z),
				new Vector3(-221, -47, originalPos.z),
				new Vector3(-230, -62, originalPos.z)
			};
			break;
		case 17:
			pathCoords = new Vector3[]{new Vector3(-84, -56, originalPos.z),
				new Vector3(-78, -43, originalPos.z),
				new Vector3(-64, -32, originalPos.z),
				new Vector3(-66, -16, originalPos.z),
			};
			break;
		case 18:
			pathCoords = new Vector3[]{new Vector3(-73, -154, originalPos.z),
				new Vector3(-44, -157, originalPos.z),
				new Vector3(-14, -153, originalPos.z),
				new Vector3(17, -155, originalPos.z)
			};
			break;
		case 19:
			pathCoords = new Vector3[]{new Vector3(30, -39, originalPos.z),
				new Vector3(18, -22, originalPos.z),
				new Vector3(17, -6, originalPos.z),
				new Vector3(13, 8, originalPos.z)
			};
			break;
		case 20:
			pathCoords = new Vector3[]{new Vector3(148, -27, originalPos.z),
				new Vector3(145, -59, originalPos.z),
				new Vector3(131, -79, originalPos.z),
				new Vector3(133, -104, originalPos.z)
			};
			break;
		case 21:
			pathCoords = new Vector3[]{new Vector3(128, 96, originalPos.z),
				new Vector3(128, 116, originalPos.z),
				new Vector3(135, 129, originalPos.z),
				new Vector3(128, 153, originalPos.z),
			};
			break;
		default:
			// Reached for route -1, a pair GetRoute does not list; the queen stays put and no
			// state changes.
			CustomLogger.Log("[P2OnPlay.cs] Error: Unspecified Route ("+route+") obtained from Source ("+startPoint+") and Destination ("+destination+").");
			return;
		}
		
		// Checked before the move is accepted so the counter can be raised when the tween
		// finishes.
		if (!puzzleScript.HasVisited(destination)) {
			_newAntFound = true;
		}
		
		// A route can be travelled only once per attempt; a second use ends the attempt as a dead
		// end without moving the queen.
		if (tunnel[route] == USED) {
			puzzleScript.DeadEnd();
			PlayRocksCollapse(currentPos);
			return;
		}
		
		tunnel[route] = USED;
		currentPos = destination;
		
		// Eight points: the start twice, four waypoints, then the destination twice. LeanTween
		// splines use the first and last points as control points, so doubling them makes the
		// queen pass through both ends.
		Vector3[] curve = new Vector3[pathCoords.Length + 4];
		curve[0] = originalPos;
		curve[1] = originalPos;
		
		// Example: with waypoints P0 to P3 and the queen nearer P3, curve[2] to curve[5] hold P3,
		// P2, P1, P0.
		if (Vector3.Distance(originalPos, pathCoords[0]) < Vector3.Distance(originalPos, pathCoords[pathCoords.Length - 1])) {
			for (int i = 0; i < pathCoords.Length; i++) {
				curve[i + 2] = pathCoords[i];
			}
		} else {
			int j = pathCoords.Length - 1;
			int k = 2;
			while (j >= 0) {
				curve[k] = pathCoords[j];
				j--;
				k++;
			}
		}
		
		// These fixed indices fit because every route defines exactly four waypoints.
		curve[6] = destinationPos;
		curve[7] = destinationPos;
		
		// A half-second delay, then a one-second eased move that turns the queen to face along the
		// path.
		LeanTween.moveSplineLocal(queen, curve, 1f).setEase(LeanTweenType.easeInOutQuad).setDelay(0.5f).setOrientToPath(true).onComplete = delegate(){
			// When Puzzle2 reports another destination, the dead-end and solve checks are skipped
			// and only the counter and ant rotation run.
			if (!puzzleScript.RequestMoveToNextDestination()) { //if the queen is not requested to move to another location
				if (destination != ENDPOINT) { //if the queen has not reached the end point
					puzzleScript.DeadEnd(); //tell player he has hit a dead end
					PlayRocksCollapse(currentPos);
				} else {
					puzzleScript.Solved(_antsCaught); //else, tell player he has found a path out
					// Returning here skips the counter update and the ant rotation below.
					return;
				}
			}
			if (_newAntFound) { //if the queen has discovered an un-visited ant
				// This also runs after a dead end, so a newly reached ant is still counted before
				// the attempt ends.
				_antsCaught++;
				textMesh.GetComponent<tk2dTextMesh>().text = _antsCaught.ToString() + " / 15";
				_newAntFound = false;
			}
			if (nextAnt != null) {
				nextAnt.localRotation = queen.transform.localRotation;
			}
		};
		
		if (startPoint != 0) { //0 is hill, no ant is attached on hill
			// Only the ant at the start point is flagged; every subscribed tracker gets the event,
			// but only flagged ones move.
			GetAntAtPosition(startPoint).GetComponent<P2QueenTracker>().SetToFollowQueen(true);
			// The same curve array goes to every subscriber after the delay, so the ants trail
			// behind the queen.
			LeanTween.delayedCall(_antsFollowDelay, delegate(){
				if (OnFollowQueen != null) {
					OnFollowQueen(curve);
				}
			});
		}
	}
	
	/// <summary>
	/// Places the collapse clip on the marker of the given location and plays it; Reset rewinds it
	/// to frame 0.
	/// </summary>
	private void PlayRocksCollapse(int position){
		rocksCollapse.transform.position = GetAntPosition(position).transform.position;
		rocksCollapse.GetComponent<GAFMovieClip>().play();
	}
	
	/** Get path marker position **/
	private GameObject GetAntPosition(int position) {
		// Maps locations 0 to 15 to their path marker objects; any other value logs and returns
		// null.
		switch (position) {
		case 0:
			return arrow0;
		case 1:
			return arrow1;
		case 2:
			return arrow2;
		case 3:
			return arrow3;
		case 4:
			return arrow4;
		case 5:
			return arrow5;
		case 6:
			return arrow6;
		case 7:
			return arrow7;
		case 8:
			return arrow8;
		case 9:
			return arrow9;
		case 10:
			return arrow10;
		case 11:
			return arrow11;
		case 12:
			return arrow12;
		case 13:
			return arrow13;
		case 14:
			return arrow14;
		case 15:
			return arrow15;
		default:
			break;
		}
		CustomLogger.Log("[P2OnPlay.cs] Error: No ant found at Location : "+position);
		return null;
	}
	
	private GameObject GetAntAtPosition(int position) {
		// Maps locations to ants 1 to 14; location 0 also returns ant1, and 15 or any other value
		// logs and returns null.
		switch (position) {
		case 0:
			return ant1; //position 0 is at hill, no ant is attached there
		case 1:
			return ant1;
		case 2:
			return ant2;
		case 3:
			return ant3;
		case 4:
			return ant4;
		case 5:
			return ant5;
		case 6:
			return ant6;
		case 7:
			return ant7;
		case 8:
			return ant8;
		case 9:
			return ant9;
		case 10:
			return ant10;
		case 11:
			return ant11;
		case 12:
			return ant12;
		case 13:
			return ant13;
		case 14:
			return ant14;
		default:
			break;
		}
		CustomLogger.Log("[P2OnPlay.cs] Error: No ant found at Location : "+position);
		return null;
	}
	#endregion
}
