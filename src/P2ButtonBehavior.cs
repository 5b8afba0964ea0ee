/*
 * Forwards a click to Puzzle2's Solve or Reset, chosen by this object's name; any other name does
 * nothing.
 */
using UnityEngine;

public class P2ButtonBehavior : MonoBehaviour {
	#region Public Methods
	
	private void OnMouseUp() {
		if (name.Equals("Solve")) {
			GameObject.FindGameObjectWithTag("PuzzleScript").GetComponent<Puzzle2>().Solve();
		} else if (name.Equals("Reset")) {
			GameObject.FindGameObjectWithTag("PuzzleScript").GetComponent<Puzzle2>().Reset();
		}
	}
	#endregion
}
