/*
 * On Start, replaces any 3D BoxCollider with a BoxCollider2D.
 */
using UnityEngine;

public class BoxColliderSwitcher : MonoBehaviour {
	
	private void Start () {
		if (GetComponent<BoxCollider>() != null) {
			DestroyImmediate(GetComponent<BoxCollider>());
			gameObject.AddComponent<BoxCollider2D>();
		}
	}
}
