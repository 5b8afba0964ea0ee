/*
 * Shows one clickable arrow at a puzzle junction and tracks which neighbouring location it points
 * to. Initialize picks one of the location's paths from Puzzle2 at random, and each click moves to
 * the next path, wrapping to the first. The path index doubles as turns, which picks one of three
 * preset z angles. ShowArrow and HideArrow fade the sprite and switch its collider at the ends of
 * the fade.
 */
using UnityEngine;

public class P2ArrowBehavior : MonoBehaviour {
	private const int MAX_TURNS = 3;
	public int location;
	public float direction1;
	public float direction2;
	public float direction3;
	/// <summary>
	/// Index of pointingTo in the location's path list, also used to choose the rotation angle.
	/// </summary>
	private int turns;
	public int pointingTo;
	private Puzzle2 puzzleScript;

	#region MonoBehaviour Methods
	private void Start () {
		puzzleScript = GameObject.FindGameObjectWithTag("PuzzleScript").GetComponent<Puzzle2>();
	}
	#endregion

	#region Public Methods
	public void Initialize() {
		if (puzzleScript == null) {
			puzzleScript = GameObject.FindGameObjectWithTag("PuzzleScript").GetComponent<Puzzle2>();
		}
		int[] data = puzzleScript.GetPaths(location);
		int random = Random.Range(0, 3); //0 to 2
		pointingTo = data[random];
		turns = random;

		RotateArrow (turns);
	}
	
	public void ShowArrow() {
		LeanTween.value(gameObject, Alpha, 0f, 1f, 1f);
	}
	
	public void HideArrow() {
		LeanTween.value(gameObject, Alpha, 1f, 0f, 1f);
	}
	
	private void OnMouseUp() {
		var raycastHit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		// Ignores the click when the ray under the pointer hits some other object's collider.
		if (raycastHit.collider != null && raycastHit.transform.gameObject != gameObject) return;

		AudioController.Play("P2_SwitchArrow");
		
		int[] data = puzzleScript.GetPaths(location);
		// Example: with paths {3, 5, 8} and pointingTo 5, a click gives 8 with turns 2, and the
		// next click wraps to 3 with turns 0.
		for (int i = 0; i < data.Length; i++) {
			if (pointingTo == data[i]) {
				if (i == data.Length - 1) {
					pointingTo = data[0];
					turns = 0;
				} else {
					pointingTo = data[i + 1];
					turns++;
				}
				break;
			}
		}
		
		RotateArrow (turns);
	}
	
	private void RotateArrow (int turn) {
		switch (turn) {
			case 0:
				transform.rotation = Quaternion.Euler(new Vector3(0, 0, direction1));
				break;
			case 1:
				transform.rotation = Quaternion.Euler(new Vector3(0, 0, direction2));
				break;
			case 2:
				transform.rotation = Quaternion.Euler(new Vector3(0, 0, direction3));
				break;
			default:
				break;
		}
	}
	
	public int GetArrowLocation() {
		return location;
	}
	
	public int GetPointingDirection() {
		return pointingTo;
	}

	private void Alpha(float value){
		GetComponent<tk2dSprite>().color = new Vector4(1f, 1f, 1f, value);
		// The collider changes only when the fade is fully opaque or fully transparent, so a
		// hidden arrow cannot be clicked.
		if (value == 1f && GetComponent<BoxCollider2D>() != null) {
			GetComponent<BoxCollider2D>().enabled = true;
		} else if (value == 0f && GetComponent<BoxCollider2D>() != null) {
			GetComponent<BoxCollider2D>().enabled = false;
		}
	}
	#endregion
}
