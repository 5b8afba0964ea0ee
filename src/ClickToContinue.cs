/*
 * Disabling this collider stops further clicks, so Scene8.TheEnd is reached once.
 */
using UnityEngine;

public class ClickToContinue : MonoBehaviour 
{
	private void OnMouseUp()
	{
		GetComponent<BoxCollider2D>().enabled = false;
		FindObjectOfType<Scene8>().TheEnd();
    }
}
