/*
 * Applies the alpha field to the tk2dSprite on Start, and again every frame when realTimeUpdate is
 * set.
 */
using UnityEngine;

public class ObjectAlphaSetter : MonoBehaviour {
	
	public float alpha;
	public bool realTimeUpdate;
	
	private void Start () {
		gameObject.GetComponent<tk2dSprite>().color = new Vector4(1, 1, 1, alpha);
	}
	
	private void Update () {
		if (realTimeUpdate) {
			gameObject.GetComponent<tk2dSprite>().color = new Vector4(1, 1, 1, alpha);
		}
	}
}
