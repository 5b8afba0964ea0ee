/*
 * On mouse release, raycasts in 2D at the pointer and loads Scene plus sceneToLoad only when the
 * hit collider belongs to this object.
 */
using UnityEngine;

public class OnTapLoadScene : MonoBehaviour 
{	
	public int sceneToLoad;

	void OnMouseUp()
	{
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if(hit.collider != null)
		{
			if(hit.transform.gameObject == this.gameObject)
			{	
				// The loader is attached to the NavigationBridge object, not to this one.
				LoadScreenInitializer lsi = FindObjectOfType<NavigationBridge>().gameObject.AddComponent<LoadScreenInitializer>();
				lsi.LoadLevel("Scene"+sceneToLoad);
			}
		}
	}
}
