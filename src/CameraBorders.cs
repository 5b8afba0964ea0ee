/*
 * On first becoming visible, moves the tracker's matching border object to the camera's position,
 * reloads the clamp limits, then destroys itself.
 */
using UnityEngine;

public class CameraBorders : MonoBehaviour {

	public Borderside side;

	void OnBecameVisible()
	{
		CameraTracker cT = Camera.main.GetComponent<CameraTracker>();

		if(side == Borderside.Left){
			cT.GetLeftBorder().transform.position = Camera.main.transform.position;
		}else{
			cT.GetRightBorder().transform.position = Camera.main.transform.position;
		}
		cT.LoadBorders();

		Destroy(gameObject);
	}

}
