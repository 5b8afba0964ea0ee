/*
 * Routes finger gestures on the rope puzzle. A tap on any object under either rope parent plays a
 * tap sound and toggles that rope's selection. A drag that starts on the backdrop or a rope begins
 * or ends P5MoveArea panning, but only while SetDraggable(true) is in effect.
 */
using UnityEngine;

public class P5TouchController : MonoBehaviour 
{
	public GameObject backdrop;
	public GameObject solutionParent;
	public GameObject otherParent;

	private Puzzle5 puzzleScript;
	private P5MoveArea ma;
	private bool dragEnabled = false;

	private void Start()
	{
		puzzleScript = FindObjectOfType<Puzzle5>();
		ma = FindObjectOfType<P5MoveArea>();
	}

	void OnTap(TapGesture gesture) 
	{
		if (gesture.StartSelection == null) return;
		Transform selection = gesture.StartSelection.transform;
		
		if (selection.IsChildOf(solutionParent.transform) || selection.IsChildOf(otherParent.transform))
		{
			// The sound is skipped while it is still playing, so rapid taps don't restart it.
			if (!AudioController.IsPlaying("S7P_TapOnRope"))
			{
				AudioController.Play("S7P_TapOnRope");
			}
			gesture.StartSelection.GetComponent<P5RopeBehavior>().ToggleSelection();
		}
	}

	void OnDrag(DragGesture gesture)
	{
		if (dragEnabled && IsWithinDragArea(gesture.StartSelection))
		{
			if (gesture.Phase == ContinuousGesturePhase.Started)
			{
				ma.StartDrag();
			}
			else if (gesture.Phase == ContinuousGesturePhase.Ended)
			{
				ma.EndDrag();
			}
		}
	}

	private bool IsWithinDragArea(GameObject target)
	{
		if (target == null) return false;

		if (target.transform.IsChildOf(backdrop.transform) 
			|| target.transform.IsChildOf(solutionParent.transform)
			|| target.transform.IsChildOf(otherParent.transform))
		{
			return true;
		}

		return false;
	}

	public void SetDraggable(bool canBeDragged)
	{
		dragEnabled = canBeDragged;
	}
}
