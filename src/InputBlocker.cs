using UnityEngine;

/// <summary>
/// Blocks every tap while a menu move or a cutscene runs. The block is one for the whole game: a
/// fresh InputBlocker releases what another one blocked. It works without the tap handlers checking
/// it: a collider just in front of the main camera's near side, in front of everything the camera
/// shows, takes every press, so no button, walk area or UI element is hit while it stands. A puzzle
/// lies at the scene camera's own depth and is seen through its own camera, so a scene blocked
/// behind its puzzle leaves the puzzle free.
/// </summary>
public class InputBlocker {

	// Just past the camera's position, and wide enough to cover any view of any scene.
	private const float BLOCKER_DEPTH = 0.01f;
	private const float BLOCKER_SIZE = 100000f;

	private static GameObject blocker;

	public void BlockAllInput() {
		// The blocker dies with its scene, so each scene starts free and makes its own when needed.
		if (blocker == null) {
			blocker = new GameObject("InputBlocker");
			blocker.AddComponent<BoxCollider2D>().size = new Vector2(BLOCKER_SIZE, BLOCKER_SIZE);
		}
		blocker.transform.position = new Vector3(0, 0, Camera.main.transform.position.z + BLOCKER_DEPTH);
		blocker.SetActive(true);
	}

	public void Unblock() {
		if (blocker != null) {
			blocker.SetActive(false);
		}
	}
}
