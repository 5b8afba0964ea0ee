/*
 * Gates the key puzzle's drag input and collider state. A finger down, when the puzzle is active
 * and no guide is showing, allows dragging and swaps the friendly colliders for the precise ones;
 * finger up swaps them back. Drag gestures start and end the key's drag and, while dragging is
 * allowed, push the key by the gesture's movement. The key's polygon collider follows
 * SetPuzzleState and the option menu's pause event.
 */
using UnityEngine;

public class P6TouchController : MonoBehaviour 
{
	public GameObject key;
	public GameObject preciseColliders;
	public GameObject friendlyColliders;

	private BoxCollider2D[] preciseCollisions;
	private BoxCollider2D[] friendlyCollisions;
	private PolygonCollider2D polyCol;
	private bool _puzzleActive 	= false;
	private bool _allowDrag 	= false;
	private P6KeyBehavior keyScript;
	private PuzzleGuideBehavior guideScript;

	private void Start()
	{
		keyScript = key.GetComponent<P6KeyBehavior>();
		guideScript = FindObjectOfType<PuzzleGuideBehavior>();
		polyCol = key.GetComponent<PolygonCollider2D>();

		preciseCollisions = preciseColliders.GetComponentsInChildren<BoxCollider2D>();
		friendlyCollisions = friendlyColliders.GetComponentsInChildren<BoxCollider2D>();

		OptionMenu menu = FindObjectOfType<OptionMenu>();
		// Removing the handler before adding it keeps a single subscription if Start runs again
		// against the same menu.
		menu.OnPause -= HandleColliderOnPause;
		menu.OnPause += HandleColliderOnPause;
	}

	private void HandleColliderOnPause(bool isPaused)
	{
		if (polyCol == null) return;

		if (isPaused)
		{
			polyCol.enabled = false;
		}
		else if (_puzzleActive && !guideScript.IsGuiding())
		{
			polyCol.enabled = true;
		}
	}

	void OnFingerDown(FingerDownEvent e)
	{
		if (!_puzzleActive || guideScript.IsGuiding())
		{
			CustomLogger.Log("[P6TouchController.cs] Info: Puzzle not active.");
			return;
		}
		_allowDrag = true;

		foreach (BoxCollider2D collider in friendlyCollisions)
		{
			collider.enabled = false;
		}
		foreach (BoxCollider2D collider in preciseCollisions)
		{
			collider.enabled = true;
		}
	}

	void OnFingerUp(FingerUpEvent e)
	{
		if (!_puzzleActive)
		{
			CustomLogger.Log("[P6TouchController.cs] Info: Puzzle not active.");
			return;
		}
		_allowDrag = false;

		foreach (BoxCollider2D collider in preciseCollisions)
		{
			collider.enabled = false;
		}
		foreach (BoxCollider2D collider in friendlyCollisions)
		{
			collider.enabled = true;
		}
	}

	private void OnFingerStationary(FingerMotionEvent e)
	{
		// A finger held still blocks force until the next move event allows it again, unless the
		// guide is showing.
		_allowDrag = false;
	}

	private void OnFingerMove(FingerMotionEvent e)
	{
		if (!guideScript.IsGuiding())
		{
			_allowDrag = true;
		}
	}

	void OnDrag(DragGesture gesture)
	{
		if (gesture.Phase == ContinuousGesturePhase.Started && !guideScript.IsGuiding())
		{
			keyScript.StartDrag();
		}
		else if (gesture.Phase == ContinuousGesturePhase.Ended)
		{
			keyScript.EndDrag();
		}

		if (_allowDrag && !guideScript.IsGuiding())
		{
			// DeltaMove is scaled down by 70 before it becomes a force; for example, a move of
			// (140, 0) pushes with (2, 0). Force is applied on every drag event, including the
			// start and end phases.
			keyScript.AddForce(gesture.DeltaMove / 70);
		}
	}

	private bool IsWithinDragArea(GameObject target)
	{
		if (target == key)
		{
			return true;
		}

		return false;
	}

	public bool AllowDrag
	{
		get { return _allowDrag;}
		set { _allowDrag = value;}
	}

	public void SetPuzzleState(bool isActive)
	{
		_puzzleActive = isActive;
		if (polyCol == null) return;

		polyCol.enabled = isActive;
	}

	public void SetKeyPolyCollider(bool enable)
	{
		if (polyCol == null) return;
		polyCol.enabled = enable;
	}
}
