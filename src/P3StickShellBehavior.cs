using UnityEngine;

/// <summary>
/// A shell of one colour at one of the five slots of the egg (Puzzle3). Shown without being stuck,
/// it is a hint of where the picked tray shell would go; tapping it sticks the shell there.
/// </summary>
public class P3StickShellBehavior : MonoBehaviour {

	// The slot of the egg, 1 to 5.
	public int position;

	private bool _isStuck;
	private Puzzle3 puzzle;

	void Awake() {
		puzzle = FindObjectOfType<Puzzle3>();
		puzzle.ClearStickShellHints -= HideIfHint;
		puzzle.ClearStickShellHints += HideIfHint;
	}

	void OnDestroy() {
		if (puzzle != null) {
			puzzle.ClearStickShellHints -= HideIfHint;
		}
	}

	public void SetTo(bool stuck) {
		_isStuck = stuck;
		// A stuck shell lets taps through to the picked colour's hint at its slot, which replaces it.
		GetComponent<Collider2D>().enabled = !stuck;
	}

	public bool IsStuckOnEgg() {
		return _isStuck;
	}

	private void HideIfHint() {
		if (!_isStuck) {
			gameObject.SetActive(false);
		}
	}

	private void OnMouseUp() {
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if (_isStuck || P3ItemBehavior.picked == null || hit.collider == null || hit.transform.gameObject != gameObject) {
			return;
		}

		puzzle.SetOccupancy(gameObject, P3ItemBehavior.picked.gameObject, position);
		P3ItemBehavior.picked = null;
	}
}
