/*
 * Gives main menu buttons a pressed look and forwards finished taps. Pressing swaps in the pressed
 * sprite. Leaving the button, or releasing over it, swaps it back. A release over the same object
 * also passes it to NavigationBridge.Execute on the object tagged "UI".
 */
using UnityEngine;

public class MainMenuButtonHandler : MonoBehaviour {
	
	NavigationBridge bridge;
	tk2dSprite sprite;
	
	void Start(){
		bridge = GameObject.FindGameObjectWithTag("UI").GetComponent<NavigationBridge>();
		sprite = GetComponent<tk2dSprite>();
	}

	void OnMouseDown(){
		ToggleSprite(true);
	}
	
	void OnMouseUp(){
		// A release over another collider does nothing here; OnMouseExit restores the sprite if
		// the pointer has left.
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if(hit.collider != null && hit.transform.gameObject == gameObject){
			bridge.Execute(gameObject);
			ToggleSprite(false);
		}
	}
	
	void OnMouseExit(){
		ToggleSprite(false);
	}

	/// <summary>
	/// Only three named sprite pairs are swapped; any other sprite stays as it is.
	/// </summary>
	private void ToggleSprite(bool active){
		
		if(sprite == null) return;

		if(active){
			if(sprite.CurrentSprite.name.Equals("Menu_Board_CloseBtn")){
				sprite.SetSprite("Menu_Board_CloseBtn_over");	// Yup, its "over" not "Over".
			}else if(sprite.CurrentSprite.name.Equals("GameCenterBtn_Over")){
				sprite.SetSprite("GameCenterBtn");
			}else if(sprite.CurrentSprite.name.Equals("GooglePlayBtn_Over")){
				sprite.SetSprite("GooglePlayBtn");
			}
		}
		else{
			if(sprite.CurrentSprite.name.Equals("Menu_Board_CloseBtn_over")){
				sprite.SetSprite("Menu_Board_CloseBtn");	
			}else if(sprite.CurrentSprite.name.Equals("GameCenterBtn")){
				sprite.SetSprite("GameCenterBtn_Over");
			}else if(sprite.CurrentSprite.name.Equals("GooglePlayBtn")){
				sprite.SetSprite("GooglePlayBtn_Over");
			}
		}
	}

}
