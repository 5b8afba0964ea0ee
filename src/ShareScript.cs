/*
 * Opens the Android share sheet with fixed text and a logo when this object is clicked.
 */
using UnityEngine;

public class ShareScript : MonoBehaviour {

	private Texture2D image;

	private void OnMouseUp()
	{
		// The zero-direction raycast only tests the touch point.
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if(hit.collider != null)
		{
			if(hit.transform.gameObject == gameObject)
			{
				Share();
			}
		}
	}

	private void Share()
	{
		if(image == null)
		{
			// Loaded from Resources once and reused on later shares.
			image = Resources.Load("Image/Logo") as Texture2D;
		}
		AndroidSocialGate.StartShareIntent("Share Chicky Duo with your friends and family!","Join Butter & Cream\u2019s rescue mission in #chickyduo - an adorable puzzle adventure awaits you! http://studio.example/cd", image, string.Empty);
	}
}
