using UnityEngine;

/// <summary>
/// Rescales the current object on press with a tk2dSprite; this is initially used to the [x] buttons of Puzzle_5 during Scene 8.
/// </summary>
public class RescaleOnPress : MonoBehaviour {
	void Start() {
		sprite = GetComponent<tk2dSprite>();
		// Scales are taken relative to this size. For example, a minScale of 0.9 on an original
		// scale of 2 gives 1.8.
		originalScale = transform.localScale;
		
		// can't find tk2dSprite; script should not run
		if(sprite == null) {
			// Without a tk2dSprite this component turns itself off after logging.
			this.enabled = false;
			CustomLogger.Log("[RescaleOnPress.cs] Warning: " + gameObject + " doesn't have a tk2dSprite.");
		}
	}
	
	void OnMouseDown() {
		Scale(minScale);
    }

	void OnMouseUp() {
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if(hit.collider != null) {
			if(hit.transform.gameObject == this.gameObject) {
				// A release off the object leaves it shrunk here; OnMouseExit restores it instead.
				Scale(maxScale);
			} 
		}
    }
	
	void OnMouseExit() {
		Scale(maxScale);
	}
	
	private void Scale(float scale) {
		LeanTween.scale(this.gameObject, scale * originalScale, duration);
	}
	
	public float minScale, maxScale, duration;
	
	private tk2dSprite sprite; // the animation file; currently using tk2dSprite thus the reason why butotn can only have two states
	private Vector3 originalScale; // the original size of the gameobject
}
