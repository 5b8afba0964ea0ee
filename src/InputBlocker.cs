using UnityEngine;

/// <summary>
/// Blocks every tap while a menu move or a cutscene runs. The block is one for the whole game: a
/// fresh InputBlocker releases what another one blocked. It works without the tap handlers checking
/// it: a collider in front of everything takes every press, so no button, walk area or UI element
/// is hit while it stands.
/// </summary>
public class InputBlocker {

	// Far in front of every scene object and wide enough to cover any view of any scene.
	private const float BLOCKER_Z = -1000f;
	private const float BLOCKER_SIZE = 100000f;

	private static GameObject blocker;

	public void BlockAllInput() {
		// The blocker dies with its scene, so each scene starts free and makes its own when needed.
		if (blocker == null) {
			blocker = new GameObject("InputBlocker");
			blocker.transform.position = new Vector3(0, 0, BLOCKER_Z);
			blocker.AddComponent<BoxCollider2D>().size = new Vector2(BLOCKER_SIZE, BLOCKER_SIZE);
		}
		blocker.SetActive(true);
	}

	public void Unblock() {
		if (blocker != null) {
			blocker.SetActive(false);
		}
	}
}
