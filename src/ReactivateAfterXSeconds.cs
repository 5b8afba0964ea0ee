/*
 * When a mouse release raycasts onto this object, switches the chosen target (this object, its
 * BoxCollider2D or its PolygonCollider2D) off, then back on after _delay seconds through a
 * LeanTween delayed call.
 */
using UnityEngine;

public class ReactivateAfterXSeconds : MonoBehaviour {
	
	void OnMouseUp () {
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if(hit.collider != null) {
			if(hit.transform.gameObject == this.gameObject) {
				// The re-enable is queued first, so it is already scheduled when the target goes
				// off.
				LeanTween.delayedCall(_delay, () => {
					UpdateTargetStatus(true);
				});
				UpdateTargetStatus(false);
			} 
		}
	}
	
	/// <summary>
	/// Updates the state of the target.
	/// </summary>
	/// <param name='status'>
	/// Status.
	/// </param>
	private void UpdateTargetStatus(bool status) {
		// A target value other than these three changes nothing.
		if(target == ActivationTarget.GAMEOBJECT) {
			gameObject.SetActive(status);
		} else if(target == ActivationTarget.BOXCOLLIDER2D) {
			GetComponent<BoxCollider2D>().enabled = status;
		} else if(target == ActivationTarget.POLYGONCOLLIDER2D) {
			GetComponent<PolygonCollider2D>().enabled = status;
		}
	}
	
	public float _delay;
	public ActivationTarget target;
}
