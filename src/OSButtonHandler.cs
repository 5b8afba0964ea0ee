/*
 * Forwards a tap released over this object to OpeningStory.Execute and plays a tap sound.
 */
using UnityEngine;

public class OSButtonHandler : MonoBehaviour
{
	public GameObject scriptHolder;
	
	private OpeningStory bridge;
	
	// Use this for initialization
	void Start () 
	{
		bridge = scriptHolder.GetComponent<OpeningStory>();
	}
	
	void OnMouseUp()
	{
		// A zero-direction 2D raycast from the pointer's world point picks the collider under it,
		// so a release over a different collider does nothing.
		Ray ray = new Ray(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		RaycastHit2D result = Physics2D.Raycast(ray.origin, ray.direction);
		
		if (result.collider != null)
		{
			if (result.transform.gameObject == gameObject)
			{
				bridge.Execute(gameObject);
				AudioController.Play("OnTap");
			}
		}
	}
}
