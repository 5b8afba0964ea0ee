/*
 * Handles the Resume and Quit buttons on the options panel. It swaps their sprites between down
 * and up states based on the object's name. When a tap is released over its own collider, it
 * passes itself to OptionMenu.Execute, which picks the action by comparing the object with its
 * close and quit references.
 */
using UnityEngine;

public class OptionMenuCloser : MonoBehaviour {
	
	public GameObject optionButtonObj;
	
	private OptionMenu option;
	
	void Start () {
		option = optionButtonObj.GetComponent<OptionMenu>();
	}
	
	private void OnMouseDown () {
		// Objects with other names get no sprite change but still call Execute.
		if (gameObject.name.Equals("Resume")) {
			gameObject.GetComponent<tk2dSprite>().SetSprite("ResumeBtn_Down");
		}
		else if (gameObject.name.Equals("Quit")) {
			gameObject.GetComponent<tk2dSprite>().SetSprite("QuitBtn_Down");
		}
	}
	
	private void OnMouseUp () {
		RaycastHit2D raycast = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		
		if (raycast.collider != null && raycast.transform.gameObject == this.gameObject) {
			option.Execute(this.gameObject);
			AudioController.Play("OnTap");
			if (gameObject.name.Equals("Resume")) {
				gameObject.GetComponent<tk2dSprite>().SetSprite("ResumeBtn_Up");
			}
			else if (gameObject.name.Equals("Quit")) {
				gameObject.GetComponent<tk2dSprite>().SetSprite("QuitBtn_Up");
			}
		}
	}
	
	private void OnMouseExit () {
		if (gameObject.name.Equals("Resume")) {
			gameObject.GetComponent<tk2dSprite>().SetSprite("ResumeBtn_Up");
		}
		else if (gameObject.name.Equals("Quit")) {
			gameObject.GetComponent<tk2dSprite>().SetSprite("QuitBtn_Up");
		}
	}
}
