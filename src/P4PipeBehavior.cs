/*
 * Controls one rotatable pipe tile in a water-routing puzzle. Each click rotates it a quarter step
 * through four quadrants, which sets its sprite flips and the two waypoints it links, then asks
 * the shared P4PipeList and Puzzle4 objects whether it is now connected. Water animation runs down
 * the chain: PlayWaterFlowFrom plays an entry clip, and when that clip completes the pipe is
 * marked as channeling and the list starts the next pipe. In this way the flow advances one pipe
 * at a time. StopWaterFlow returns a pipe to its idle clip and clears its channeling state and
 * water source.
 */
using System;
using UnityEngine;

public class P4PipeBehavior : MonoBehaviour
{
	/// <summary>
	/// Value stored in waterSource when a pipe has no incoming water; StopWaterFlow writes it back.
	/// </summary>
	private const int NONE = 0;							//Just flowing through...

	public Camera cam;

	public int pipeType;
	public int pipeLocation;

	/// <summary>
	/// Current rotation, kept in 1..4 by SetSpriteByQuadrant; waypointA and waypointB are the two
	/// sides this rotation links, e.g. quadrant 2 links 1 and 2.
	/// </summary>
	public int quadrant;
	public int waypointA;
	public int waypointB;

	public int waterSource;
	public bool isConnected;
	public bool _isChanneling;

	private Puzzle4 puzzleScript;
	private P4PipeList pipeListScript;

	tk2dSprite sprite;
	tk2dSpriteAnimator anim;

	// Use this for initialization
	void Start ()
	{
		sprite = GetComponent<tk2dSprite>();
		anim = GetComponent<tk2dSpriteAnimator>();

		puzzleScript = FindObjectOfType<Puzzle4>();
		pipeListScript = FindObjectOfType<P4PipeList>();
		cam = GameObject.FindGameObjectWithTag ("PuzzleContainer").GetComponentInChildren<Camera> ();

		SetQuadrantRandomly();
	}

	void OnMouseUp ()
	{
		// Raycasting from the click point confirms the release landed on this pipe's own collider
		// before it rotates.
		Vector2 touchPos = cam.ScreenToWorldPoint (Input.mousePosition);
		RaycastHit2D hit = Physics2D.Raycast (touchPos, Vector2.zero);

		if (hit.collider != null && hit.transform.gameObject == gameObject)
		{
			// Rotates one step, so quadrant 4 passes 5 and wraps to 1. The connection is
			// re-evaluated before Puzzle4 restarts the water, so the restart sees the new state.
			SetSpriteByQuadrant(quadrant + 1);
			UpdateConnection();
			puzzleScript.StartChannelingWater();
			AudioController.Play("P4_TurnPipe");
		}
	}

	public void EndSoundEffects()
	{
		AudioController.Stop("P4_Pipe2WaterflowLoop", 0.4f);
	}

	/// <summary>
	/// Inverse of the flips set in SetSpriteByQuadrant: no flips gives 1, as quadrant 1 sets no
	/// flips.
	/// </summary>
	public int GetQuadrantBySprite()
	{
		if(sprite.FlipX == sprite.FlipY)
		{
			if(!sprite.FlipX)
			{
				return 1;
			}
			else
			{
				return 3;
			}
		}
		else
		{
			if(!sprite.FlipX)
			{
				return 4;
			}
			else
			{
				return 2;
			}
		}
	}

	public int GetQuadrant()
	{
		return quadrant;
	}

	public void SetQuadrantRandomly()
	{
		SetSpriteByQuadrant(UnityEngine.Random.Range(1, 5));
	}

	/// <summary>
	/// Values above 4 wrap to 1; values below 1 reach the default case, which stores the quadrant
	/// but leaves flips and waypoints unchanged.
	/// </summary>
	private void SetSpriteByQuadrant(int targetQuadrant)
	{
		if(targetQuadrant > 4)
		{
			quadrant = 1;
		}
		else
		{
			quadrant = targetQuadrant;
		}

		switch (quadrant) {
		case 1:
			sprite.FlipX = false;
			sprite.FlipY = false;
			waypointA = 4;
			waypointB = 1;
			break;
		case 2:
			sprite.FlipX = true;
			sprite.FlipY = false;
			waypointA = 1;
			waypointB = 2;
			break;
		case 3:
			sprite.FlipX = true;
			sprite.FlipY = true;
			waypointA = 3;
			waypointB = 2;
			break;
		case 4:
			sprite.FlipX = false;
			sprite.FlipY = true;
			waypointA = 3;
			waypointB = 4;
			break;
		default:
			break;
		}
	}

	private void SetChanneling(bool status)
	{
		_isChanneling = status;
	}

	public bool IsChanneling()
	{
		return _isChanneling;
	}

	public int GetWaypointA()
	{
		return waypointA;
	}

	public int GetWaypointB()
	{
		return waypointB;
	}

	public void PlayWaterFlowFrom(int direction)
	{
		if(!AudioController.IsPlaying("P4_Pipe2WaterflowLoop"))
		{
			AudioController.Play("P4_Pipe2WaterflowLoop", 1.0f);
		}

		// A pipe already channeling skips its entry clip and only hands the flow to the next pipe
		// in the list.
		if(_isChanneling)
		{
			pipeListScript.PlayNextPipeAnimation(gameObject);
			return;
		}

		string targetAnimation = String.Empty;

		// Directions 1 and 3 pick clip W2, and 2 and 4 pick W1; any other value leaves the name
		// empty, so only the prefix is played.
		if (direction == 1)
		{
			targetAnimation = "W2";
		}
		else if (direction == 2)
		{
			targetAnimation = "W1";
		}
		else if (direction == 3)
		{
			targetAnimation = "W2";
		}
		else if (direction == 4)	
		{
			targetAnimation = "W1";
		}

		anim.Play(GetClipPrefix() + targetAnimation);
		
		// The handler clears itself first, so it fires once per entry clip. It then marks this
		// pipe as channeling, which P4PipeList.WaterHasReached depends on, and starts the next
		// pipe.
		anim.AnimationCompleted = (animator, spriteAnim) =>
		{
			anim.AnimationCompleted = null;
			
			_isChanneling = true;
			pipeListScript.PlayNextPipeAnimation(gameObject);

			// Play the "Loop" animation.
			if(pipeType != 1)
			{
				anim.Play(GetClipPrefix() + "Loop");
			}
			
			// At location 7, Puzzle4 is asked for the water destination. When the second slot is
			// -2, the pressure from P4PipeList is passed to Puzzle4 and SolveButton is called with
			// true.
			if(pipeLocation == 7)
			{
				int[] flow = new int[2];
				flow = puzzleScript.GetWaterDestination(pipeLocation);

				if(flow[1] == -2)
				{
					puzzleScript.SetPressureTo(pipeListScript.GetPressure());
					puzzleScript.SolveButton(true);
				}
			}
		};
	}

	public void StopWaterFlow()
	{
		anim.Stop();
		anim.Play(GetClipPrefix() + "Idle");
		// Clearing the handler after Play means a pending entry-clip callback can no longer mark
		// this pipe as channeling.
		anim.AnimationCompleted = null;

		_isChanneling = false;
		waterSource = NONE;
	}

	/// <summary>
	/// Maps pipeType 1..3 to a clip-name prefix; any other type yields an empty prefix.
	/// </summary>
	private string GetClipPrefix()
	{
		string toReturn = String.Empty;

		switch(pipeType)
		{
		case 1: toReturn = "P4_T1";break;
		case 2: toReturn = "P4_T2";break;
		case 3: toReturn = "P4_T3";break;
		default: return string.Empty;
		}

		return toReturn;
	}

	public int WaterSource
	{
		get{ return waterSource; }
		set{ waterSource = value; }
	}

	public bool Connected
	{
		get{ return isConnected; }
		set{ isConnected = value; }
	}

	public void UpdateConnection()
	{
		// The pipe counts as connected only if the location the list reports as feeding it is its
		// own and Puzzle4 confirms the paths match.
		int[] connection = pipeListScript.GetFlowDestination(gameObject);

		//If this pipe leads to the right slot and the connecting path is the same as its opposite path...
		if(connection[0] == pipeLocation
		   && puzzleScript.FlowingPathsMatch(pipeLocation, connection[1]))
		{
			isConnected = true;
		}
		else
		{
			isConnected = false;
		}

		// Flow after this pipe is then cut, and this pipe too if it is now unconnected, before
		// pressure is rechecked. The loop sound stops once no pipe carries water.
		pipeListScript.ClearPipesBeginningFrom(gameObject);
		pipeListScript.CheckWaterPressure();

		if(pipeListScript.IsEmpty())
		{
			AudioController.Stop("P4_Pipe2WaterflowLoop", 0.4f);
		}
	}
}
