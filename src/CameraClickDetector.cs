/*
 * Sends left clicks inside this camera's viewport to the NavigationBridge on the object tagged
 * "UI", passing the object whose 2D collider lies under the cursor.
 */
using UnityEngine;

public class CameraClickDetector : MonoBehaviour {
	
	NavigationBridge bridge;
	
	void Start(){
		bridge = GameObject.FindGameObjectWithTag("UI").GetComponent<NavigationBridge>();
	}
	
	void Update(){
		if(Input.GetMouseButtonDown(0)){
			if(camera.pixelRect.Contains(Input.mousePosition)){
				// A zero direction turns the raycast into a point test at the clicked world
				// position.
				RaycastHit2D hitcast = Physics2D.Raycast(camera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				if(hitcast.collider != null && hitcast.transform != null){
					bridge.Execute(hitcast.transform.gameObject);
				}
			}
		}
	}
}
