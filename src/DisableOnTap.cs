/*
 * Deactivates the assigned disableThis object when a tap is released over this object's own 2D
 * collider.
 */
using UnityEngine;

public class DisableOnTap : MonoBehaviour {
	
	public GameObject disableThis;
	
	private void OnMouseUp () {
		RaycastHit2D raycast = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		
		if (raycast.collider != null && raycast.transform.gameObject == this.gameObject) {
			disableThis.SetActive(false);
		}
	}
}
