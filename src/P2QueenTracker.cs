/*
 * Makes one ant trail the queen along her spline after she leaves its location, and puts it back
 * in place on reset. Start subscribes FollowQueen to P2OnPlay's follow event and
 * PlayerHasSkippedPuzzle to Puzzle2's skip event; after a skip the ant stops listening. P2OnPlay
 * flags the ant through SetToFollowQueen, and each later event moves flagged ants along the curve
 * it carries.
 */
using UnityEngine;

public class P2QueenTracker : MonoBehaviour {
	public GameObject queen;
	public GameObject puzzleScript;
	public bool _followsQueen;
	private Vector3 originalPos;
	private bool hasSkipped;

	#region MonoBehaviour Methods
	private void Start () {
		// Removing before adding keeps this handler subscribed at most once.
		puzzleScript.GetComponent<P2OnPlay>().OnFollowQueen -= FollowQueen; //do once only
		puzzleScript.GetComponent<P2OnPlay>().OnFollowQueen += FollowQueen;
		puzzleScript.GetComponent<Puzzle2>().OnSkip -= PlayerHasSkippedPuzzle; //do once only
		puzzleScript.GetComponent<Puzzle2>().OnSkip += PlayerHasSkippedPuzzle;
		originalPos = transform.localPosition;
	}
	#endregion

	#region Private Methods
	private void PlayerHasSkippedPuzzle() {
		hasSkipped = true;
		puzzleScript.GetComponent<P2OnPlay>().OnFollowQueen -= FollowQueen;
	}
	
	private void FollowQueen (Vector3[] curve) {
		if (_followsQueen && !hasSkipped) {
			float delay = Random.Range(0f, 0.2f);
			// The curve array is shared with the queen and other followers; its first two points
			// are overwritten with this ant's position so its spline starts where it stands.
			curve[0] = transform.localPosition;
			curve[1] = transform.localPosition;
			if (LeanTween.isTweening(gameObject)) {
				LeanTween.cancel(gameObject);
			}
			LeanTween.moveSplineLocal(gameObject, curve, 1f).setOrientToPath(true).setEase(LeanTweenType.easeInOutQuad).setDelay(delay);
			// The child renderer is shown at once, and the ant's own renderer is hidden after the
			// same random delay as its move.
			transform.GetChild(0).renderer.enabled = true;
			LeanTween.delayedCall(delay, delegate(){
				renderer.enabled = false;
			});
		}
	}
	#endregion
	
	#region Public Methods
	public void SetToFollowQueen(bool status) {
		_followsQueen = status;
	}
	/** To relieve ant of his role in the puzzle **/
	public void StopAnimation() {
		if (LeanTween.isTweening(gameObject)){
			LeanTween.cancel(gameObject);
		}
		GetComponent<AlphaTweener>().Fade(1f, 0f, 1f);
	}
	/** To bring the ant back to his original position **/
	public void ReturnToOriginalPos() {
		renderer.enabled = true;
		transform.GetChild(0).renderer.enabled = false;
		transform.localPosition = originalPos;
		// Gives the ant a fresh random heading each time it is put back.
		transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));
	}
	#endregion
}
