/*
 * Swaps the key's colliders while the pointer is held on this object. On press, its own box
 * collider goes off, the key's polygon collider and the precise child colliders go on, and the
 * friendly ones go off. P6TouchController is also told to allow dragging. Release reverses every
 * step.
 */
using UnityEngine;
using System.Collections;

public class P6KeyColliderHandler : MonoBehaviour 
{
	public GameObject key;
	public GameObject preciseColliders;
	public GameObject friendlyColliders;
	public P6TouchController touchCont;

	private PolygonCollider2D polyCol;
	private BoxCollider2D boxCol;
	private BoxCollider2D[] preciseCollisions;
	private BoxCollider2D[] friendlyCollisions;

	private void Start()
	{
		polyCol = key.GetComponent<PolygonCollider2D>();
		boxCol = GetComponent<BoxCollider2D>();
		preciseCollisions = preciseColliders.GetComponentsInChildren<BoxCollider2D>();
		friendlyCollisions = friendlyColliders.GetComponentsInChildren<BoxCollider2D>();

		StartCoroutine("DisablePolyCollider");
	}

	private IEnumerator DisablePolyCollider()
	{
		// yield return null resumes on the next frame, so for its first frame the polygon collider
		// keeps the state it had at load.
		yield return null;
		polyCol.enabled = false;
	}

	private void OnMouseDown()
	{
		boxCol.enabled = false;
		polyCol.enabled = true;
		touchCont.AllowDrag = true;

		foreach (BoxCollider2D collider in friendlyCollisions)
		{
			collider.enabled = false;
		}
		foreach (BoxCollider2D collider in preciseCollisions)
		{
			collider.enabled = true;
		}
	}
	
	private void OnMouseUp()
	{
		polyCol.enabled = false;
		boxCol.enabled = true;
		touchCont.AllowDrag = false;

		foreach (BoxCollider2D collider in preciseCollisions)
		{
			collider.enabled = false;
		}
		foreach (BoxCollider2D collider in friendlyCollisions)
		{
			collider.enabled = true;
		}
	}
}
