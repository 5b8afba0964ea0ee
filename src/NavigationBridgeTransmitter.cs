/*
 * Asks the bridge to re-check chapter arrow visibility on mouse release.
 */
using UnityEngine;

public class NavigationBridgeTransmitter : MonoBehaviour {
	public NavigationBridge bridge;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnMouseUp() {
		bridge.RequestCheckSelectionArrowVisibility();
	}
	
}
