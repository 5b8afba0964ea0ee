/*
 * Runs the rope puzzle. Awake collects the children of solutionParent as the correct ropes and
 * those of otherParent as the rest. Solve succeeds only when every correct rope and no other rope
 * is selected, and reports the result to Scene7. Zooming scales ropesParent between 0.6 and 1,
 * enabling P5TouchController panning on zoom in and disabling it on zoom out.
 */
using UnityEngine;
using System.Collections.Generic;

public class Puzzle5 : MonoBehaviour 
{
	public GameObject main;
	public GameObject solutionParent;
	public GameObject otherParent;
	public GameObject ropesParent;
	public tk2dSprite zoomSprite;

	private bool _zoomedIn 									= false;
	private Vector3 zoomedOutScale 							= new Vector3(.6f, .6f, 1);
	private List<GameObject> correctRopes;
	private List<GameObject> otherRopes;
	private Scene7 scene; 								// The Master Script attached to the StageMaster on this scene
	private P5TouchController touchControl;

	#region RUNTIME FUNCTIONS
	private void Awake()
	{
		Transform sP = solutionParent.transform;
		Transform oP = otherParent.transform;

		correctRopes = new List<GameObject>();
		otherRopes = new List<GameObject>();

		for (int i = 0; i < sP.childCount; i++)
		{
			correctRopes.Add(sP.GetChild(i).gameObject);
		}

		for (int i = 0; i < oP.childCount; i++)
		{
			otherRopes.Add(oP.GetChild(i).gameObject);
		}

		scene = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<InteractionBase>() as Scene7;
		// Both Solve on failure and ClosePuzzle move main again after this.
		main.transform.position = new Vector3(0, 3000f, -10);
		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
	}
	#endregion

	#region USER FUNCTIONS
	public void Begin()
	{
		PuzzleSkipMaskRemover psmr = main.GetComponentInChildren<PuzzleSkipMaskRemover>();
		if (psmr != null)
		{
			psmr.ResetMask();
			psmr.LiftMask();
		}
		// touchControl is first assigned here, so Reset, ZoomIn and ZoomOut depend on Begin having
		// run.
		touchControl = main.GetComponentInChildren<P5TouchController>();
		LeanTween.delayedCall(1f, () =>
			{
				if (main != null) main.GetComponentInChildren<PuzzleGuideBehavior>().SendMessageToGuide();
			});
	}

	public void Solve()
	{
		// Each loop stops at its first mismatch. With no ropes under either parent, the check
		// passes.
		bool fail = false;
		foreach (GameObject rope in correctRopes)
		{
			if (!rope.GetComponent<P5RopeBehavior>().IsSelected())
			{
				fail = true;
				break;
			}
		}

		foreach (GameObject rope in otherRopes)
		{
			if (rope.GetComponent<P5RopeBehavior>().IsSelected())
			{
				fail = true;
				break;
			}
		}

		if (fail)
		{
			main.transform.position = new Vector3(0, 3000f, -10);
			scene.SetRopePuzzleOutcome(false);
			CustomLogger.Log("Failed.");
		}
		else 
		{
			scene.SetRopePuzzleOutcome(true);
			CustomLogger.Log("Success!");
		}
	}

	public void Reset()
	{
		foreach (GameObject rope in correctRopes)
		{
			rope.GetComponent<P5RopeBehavior>().SetSelected(false);
		}
		foreach (GameObject rope in otherRopes)
		{
			rope.GetComponent<P5RopeBehavior>().SetSelected(false);
		}

		// Resets the zoom state at once, without the tweens ZoomOut uses, and re-centres any pan.
		ropesParent.transform.localPosition = Vector2.zero;
		ropesParent.transform.localScale = zoomedOutScale;
		zoomSprite.SetSprite("zoomInBtn");
		_zoomedIn = false;
		touchControl.SetDraggable(false);
	}

	public void ClosePuzzle()
	{
		main.transform.position = new Vector3(main.transform.position.x,
												main.transform.position.y + 3000f,
												main.transform.position.z);
		scene.SetRopePuzzleOutcome(false);
		main.GetComponentInChildren<PuzzleGuideBehavior>().DeactivateGuide();
	}

	public void SkipPuzzle()
	{
		scene.SetRopePuzzleOutcome(true);
	}
	#endregion

	#region DEVELOPER FUNCTIONS
	public GameObject GetSolutionParent()
	{
		return solutionParent;
	}

	public GameObject GetOtherParent()
	{
		return otherParent;
	}

	void OnPinch(PinchGesture gesture)
	{
		// Only the first event of a pinch decides the direction. gap + delta > gap is the same as
		// delta > 0, so a widening pinch zooms in, and zero or narrowing zooms out. Running tweens
		// are not cancelled here, unlike in Zoom.
		if (gesture.Phase != ContinuousGesturePhase.Started) return;
		
		float gap = gesture.Gap;
		float delta = gesture.Delta;

		if (gap + delta > gap)
		{
			ZoomIn();
		}
		else 
		{
			ZoomOut();
		}
	}

	public void Zoom()
	{
		// Cancelling first stops a half-done scale or move from competing with the new one.
		CancelCurrentZoom();

		if (!_zoomedIn)
		{
			ZoomIn();
		}
		else 
		{
			ZoomOut();
		}
	}

	private void ZoomIn()
	{
		LeanTween.scale(ropesParent, Vector3.one, .2f);
		_zoomedIn = true;
		zoomSprite.SetSprite("zoomOutBtn");
		touchControl.SetDraggable(true);
	}

	private void ZoomOut()
	{
		LeanTween.scale(ropesParent, zoomedOutScale, .2f);
		// Also slides the ropes back to the centre, undoing any pan made while zoomed in.
		LeanTween.moveLocal(ropesParent, Vector2.zero, .2f);
		_zoomedIn = false;
		zoomSprite.SetSprite("zoomInBtn");
		touchControl.SetDraggable(false);
	}

	private void CancelCurrentZoom()
	{
		if (LeanTween.isTweening(ropesParent))
		{
			LeanTween.cancel(ropesParent);
		}
	}
	#endregion
}
