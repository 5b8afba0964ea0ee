using UnityEngine;

public class WhatIsClicked : MonoBehaviour 
{
	
	void Update () 
	{
		// Logs every frame while the button is held, not just once per press.
		if(Input.GetMouseButton(0))
		{
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			
			// Log the name of the collider under the pointer
			if (hit.collider != null) 
			{
				CustomLogger.Log(hit.collider.name);
			}
		}
	}
}
