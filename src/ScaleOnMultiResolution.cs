using UnityEngine;
using System.Collections;

/// <summary>
/// This script scales the gameobject if you're not using the native resolution of tk2dCamera
/// This is initially designed to be used to swirl.png of Hotspot05; this script must run at the first hotspot up to a certain threshold.
/// </summary>
public class ScaleOnMultiResolution : MonoBehaviour {
	void Start () {
		StartCoroutine(Rescale());
	}
	
	IEnumerator Rescale() {
		// Waits one frame so tk2dCamera has set its resolution override before it is read.
		yield return null; // get one frame to init tk2dCamera first
		
		tk2dCamera cam = Camera.main.GetComponent<tk2dCamera>();
		if(!cam.CurrentResolutionOverride.name.Equals("Native")) {
			// scaleTo replaces the x and y scale outright instead of multiplying the current
			// scale. For example, 1.1 gives 1.1 whatever the scale was before, and z is kept.
			transform.localScale = new Vector3(scaleTo, scaleTo, transform.localScale.z);
		}
	}
	
	// what to scale to; this is in percentage CATION: THIS IS NOT A FACTOR OF MULITPLICATION
	public float scaleTo = 1.1f;
}
