/*
 * Keeps the ordered chain of pipes that currently carry water and drives their animations in that
 * order. AddPipe appends pipes: the first starts at once, and any later one starts only when every
 * earlier pipe is channeling. Each finished pipe calls PlayNextPipeAnimation to start its
 * successor. When a pipe is rotated, ClearPipesBeginningFrom truncates the chain after it and
 * calls Puzzle4.GetNextPipe from the new last pipe. GetPressure and CheckWaterPressure turn the
 * chain into the pressure and solve state held by Puzzle4.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class P4PipeList : MonoBehaviour
{
	private Puzzle4 puzzleScript;

	/// <summary>
	/// Set from outside. startingPipe short-circuits GetFlowDestination, and endingPipe is the pipe
	/// CheckWaterPressure tests.
	/// </summary>
	private GameObject startingPipe;
	private GameObject endingPipe;

	/// <summary>
	/// Order matters: index 0 is where water enters, and each later pipe is fed by the one before
	/// it.
	/// </summary>
	private List<GameObject> flowingPipes;

	public bool animationEnded = true;

	// Use this for initialization
	void Start ()
	{
		puzzleScript = FindObjectOfType<Puzzle4>();
		flowingPipes = new List<GameObject>();
	}

	public void Initialize()
	{
		flowingPipes.Clear();

		AudioController.Stop("P4_Pipe2WaterflowLoop", 0.4f);
	}

	public void EndSoundEffects()
	{
		AudioController.Stop("P4_Pipe2WaterflowLoop", 0.4f);
	}

	public void SetStartingPipe(GameObject pipe)
	{
		startingPipe = pipe;
	}

	public void SetEndingPipe(GameObject pipe)
	{
		endingPipe = pipe;
	}

	public void AddPipe(GameObject pipe)
	{
		// Duplicates are ignored, so adding a pipe twice restarts nothing.
		if(!flowingPipes.Contains(pipe))
		{
			flowingPipes.Add(pipe);

			// A later pipe whose predecessors are still animating is not started here; the
			// predecessor's completion handler starts it through PlayNextPipeAnimation.
			if((flowingPipes.Count) > 1)
			{
				P4PipeBehavior behavior = pipe.GetComponent<P4PipeBehavior>();

				if(WaterHasReached(pipe))
					behavior.PlayWaterFlowFrom(behavior.WaterSource);
			}
			else
			{
				P4PipeBehavior behavior = pipe.GetComponent<P4PipeBehavior>();
				
				behavior.PlayWaterFlowFrom(behavior.WaterSource);
			}
		}
	}

	public void ClearPipesBeginningFrom(GameObject removalPipe)
	{
		if(flowingPipes.Count < 1 || !flowingPipes.Contains(removalPipe))
			return;

		// Example: with chain A, B, C, D and B rotated, C and D are tinted white, stopped, marked
		// unconnected and removed. B itself stays only if UpdateConnection found it connected.
		int removalIndex = flowingPipes.IndexOf(removalPipe);

		//Stop playing water flow animation of each pipe that is...
		foreach (GameObject pipeUnit in flowingPipes)
		{
			P4PipeBehavior pipeBehavior = pipeUnit.GetComponent<P4PipeBehavior>(); 

			//...behind the removal pipe, toward the end.
			if (flowingPipes.IndexOf(pipeUnit) > removalIndex)
			{
				pipeUnit.GetComponent<tk2dSprite>().color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
				pipeBehavior.StopWaterFlow();
				pipeBehavior.Connected = false;
			}
		}

		//Immediately clear the rest of the pipes behind the removal pipe.
		if(removalIndex != flowingPipes.Count - 1)
			flowingPipes.RemoveRange(removalIndex + 1, flowingPipes.Count - removalIndex - 1);

		//Remove the removal pipe, too, only if it's not connected properly.
		P4PipeBehavior behavior = removalPipe.GetComponent<P4PipeBehavior>();
		if(!behavior.Connected)
		{
			behavior.StopWaterFlow();
			// The handler is cleared here as well, after StopWaterFlow, so the removed pipe's
			// entry clip cannot resume the chain.
			removalPipe.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
			flowingPipes.Remove(removalPipe);
			removalPipe.GetComponent<tk2dSprite>().color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		}

		//Recheck where the water is flowing.
		if(flowingPipes.Count < 1)
			return;

		// Flow resumes from whichever pipe is now last. Its location and Puzzle4's receiving point
		// for its water source are passed to GetNextPipe.
		P4PipeBehavior current = flowingPipes[flowingPipes.Count - 1].GetComponent<P4PipeBehavior>();
		puzzleScript.GetNextPipe(current.pipeLocation, puzzleScript.GetReceivingPointOf(current.WaterSource));
	}
	
	/// <summary>
	/// True when the checkpoint is in the chain and every pipe before it is channeling; the first
	/// pipe in the chain always qualifies.
	/// </summary>
	public bool WaterHasReached(GameObject checkpoint)
	{
		if(!flowingPipes.Contains(checkpoint))
		{
			return false;
		}

		int checkpointIndex = flowingPipes.IndexOf(checkpoint);

		// The loop breaks at the checkpoint's index because only its predecessors matter.
		foreach (GameObject pipeUnit in flowingPipes)
		{
			if (flowingPipes.IndexOf(pipeUnit) < checkpointIndex)
			{
				P4PipeBehavior behavior = pipeUnit.GetComponent<P4PipeBehavior>(); 
				
				if(!behavior.IsChanneling())
					return false;
			}
			else
			{
				break;
			}
		}

		return true;
	}

	public void PlayNextPipeAnimation(GameObject current)
	{
		// A pipe not in the list gives index -1, so the first pipe is started instead.
		int currentPipeIndex = flowingPipes.IndexOf(current);

		if((currentPipeIndex + 1) < flowingPipes.Count)
		{
			P4PipeBehavior pipeBehavior = flowingPipes[currentPipeIndex + 1].GetComponent<P4PipeBehavior>();
			pipeBehavior.PlayWaterFlowFrom(pipeBehavior.WaterSource);
		}
	}
	
	public int[] GetFlowDestination(GameObject pipeInQuestion)
	{
		//The only time when water flow is channeling to the next pipe location directly is when the current pipe is also the starting pipe.
		if(flowingPipes.Count == 0 || pipeInQuestion == startingPipe)
		{
			// The fixed pair 43 and 2 is returned for the starting pipe or an empty chain.
			return new int[]{43, 2};
		}
		
		GameObject ownerContainer = null;

		// A pipe in the chain is fed by its predecessor; a pipe not yet added is judged against
		// the current last pipe.
		if(flowingPipes.Contains(pipeInQuestion))
		{
			ownerContainer = flowingPipes[flowingPipes.IndexOf(pipeInQuestion) - 1];
		}
		else
		{
			ownerContainer = flowingPipes[flowingPipes.Count - 1];
		}
		
		return puzzleScript.GetWaterDestination(ownerContainer.GetComponent<P4PipeBehavior>().pipeLocation);
	}

	public bool IsEmpty()
	{
		if(flowingPipes.Count < 1)
		{
			return true;
		}

		return false;
	}

	public void PrintFlowStatus()
	{
		foreach (GameObject pipe in flowingPipes)
		{
			CustomLogger.Log("Pipe: " + pipe.GetComponent<P4PipeBehavior>().pipeLocation
			             + ", Water source: " + pipe.GetComponent<P4PipeBehavior>().WaterSource
			             + ", Flow status: " + pipe.GetComponent<P4PipeBehavior>().IsChanneling()); 
		}

		CustomLogger.Log("Total size: " + flowingPipes.Count);
	}

	public void CheckWaterPressure()
	{
		// Pressure and the solve button are only reset here; the pipe at location 7 sets them when
		// its clip completes.
		if (!WaterHasReached(endingPipe))
		{
			puzzleScript.SetPressureTo(0f);
			puzzleScript.SolveButton(false);
		}
	}
	
	public float GetPressure()
	{
		// Starts at 80 and subtracts 1, 6 or 10 for each flowing pipe of type 1, 2 or 3. For
		// example, two type 2 pipes and one type 3 give 80 - 12 - 10 = 58.
		float totalPressure = 80f;
		
		foreach (GameObject pipe in flowingPipes)
		{
			switch (pipe.GetComponent<P4PipeBehavior>().pipeType)
			{
			case 1: totalPressure -= 1.0f;	break;
			case 2: totalPressure -= 6.0f;	break;
			case 3: totalPressure -= 10f;	break;
			default:	break;
			}
		}
		
		return totalPressure;
	}
}
