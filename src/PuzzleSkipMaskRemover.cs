using UnityEngine;

/// <summary>
/// This script will lift the mask of the skip button after specific time has passed.
/// </summary>
public class PuzzleSkipMaskRemover : MonoBehaviour {
	
	/// <summary>
	/// This is invoked every time the puzzle is activated; this moves the mask up after a short period.
	/// </summary>
	public void LiftMask() {
		// A lift that is already running is left alone, so repeated calls do not stack extra
		// 87-unit moves.
		if(LeanTween.isTweening(this.gameObject))
			return;
		
		// Once the mask has risen, the parent skip button becomes tappable and the mask is hidden.
		// After that, Puzzle6.Begin's GetComponentInChildren skips the inactive mask, so the lift
		// happens only once.
		LeanTween.moveLocalY(this.gameObject, this.gameObject.transform.localPosition.y + 87f, _waitTime).onComplete = () => {
			this.transform.parent.GetComponent<BoxCollider2D>().enabled = true;
			this.gameObject.SetActive(false);
		};
	}
	
	/// <summary>
	/// This is invoked before lifting the mask to reset it.
	/// </summary>
	public void ResetMask() {
	}
	
	public float _waitTime; // duration of the mask's lift
}
