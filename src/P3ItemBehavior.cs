using UnityEngine;

/// <summary>
/// A shell in the tray of the egg make-up puzzle (Puzzle3). Tapping it picks it up: the egg shows
/// where a shell of its colour would stick, and tapping one of those places it (P3StickShellBehavior).
/// </summary>
public class P3ItemBehavior : MonoBehaviour {

	// "Black", "Grey" or "Yellow".
	public string shellColor;

	// The shell picked up last, until it is placed.
	public static P3ItemBehavior picked;

	public string GetShellColor() {
		return shellColor;
	}

	private void OnMouseUp() {
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if (hit.collider == null || hit.transform.gameObject != gameObject) {
			return;
		}

		Puzzle3 puzzle = FindObjectOfType<Puzzle3>();
		// The hints of an earlier pick go, those of this colour come.
		puzzle.UpdateStickShellHints();
		puzzle.EnableStickShells(shellColor);
		picked = this;
	}
}
