/*
 * Drives the character-switch buttons. It collects every object tagged UI, or the children of
 * those that have any, and shows the selected character's icon as on and the other as off. It
 * follows CharacterSwitcher's switch event to keep the icons in step. A click on its own object
 * starts a switch unless that character is already the player. The visibility methods scale
 * buttons with LeanTween and toggle their box colliders. _chickyShown and _creamShown record which
 * icon was last shown, so SetVisibleShowOther can reveal the other one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIHandler : MonoBehaviour {

	//Prevent persistent multi-usage of buttons
	public bool _chickyShown;
	public bool _creamShown;

	private MasterScript stageMaster;

	/// <summary>
	/// Read once, at the end of Start, to set the initial visibility.
	/// </summary>
	public bool visibility = true;

	private List<GameObject> UI_Buttons = new List<GameObject>();
	
	// Use this for initialization
	private void Start () 
	{
		if(CharacterSwitcher.Instance != null)
		{
			// Removing before adding keeps a single subscription.
			CharacterSwitcher.Instance.OnSwitchPlayer -= OnSwitchPlayer;
			CharacterSwitcher.Instance.OnSwitchPlayer += OnSwitchPlayer;
		}

		// Expects an object tagged StageMaster carrying a MasterScript to exist when Start runs.
		stageMaster = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<MasterScript>();

		GameObject[] uiButtonParents = GameObject.FindGameObjectsWithTag("UI");

		foreach (GameObject button in uiButtonParents)
		{
			// A tagged parent with children contributes only its children, so the parent itself is
			// never scaled or recoloured.
			if(button.transform.childCount == 0)
			{
				UI_Buttons.Add(button);
			}
			else
			{
				for(int i=0;i<button.transform.childCount;i++)
				{
					UI_Buttons.Add(button.transform.GetChild(i).gameObject);
				}
			}
		}

		// The initial icons follow the player object's name; any other name leaves the icons
		// unchanged.
		GameObject firstCharacter = GameObject.FindGameObjectWithTag("Player");
		if(firstCharacter.name.Equals("Chicky"))
		{
			SetToChicky();
		}
		else if(firstCharacter.name.Equals("Cream"))
		{
			SetToCream();
		}

		SetVisible(visibility);
	}

	//Button Behaviour
	private void OnMouseUp()
	{
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if(hit.collider != null)
		{
			if(hit.transform.gameObject == gameObject)
			{
				//if character is already selected, ignore input
				if(gameObject.name.Equals(GameObject.FindGameObjectWithTag("Player").name))
				{
					return;
				}

				// MasterScript's flag chooses between the switch with playback and the switch
				// without it.
				if(stageMaster.GetSwitchWithPlayback())
				{
					CharacterSwitcher.Instance.InitiateSwitch();
				}
				else
				{
					CharacterSwitcher.Instance.InitiateSwitchWithoutPlayback();
				}
			}
		}
	}

	public void SwitchPlayer()
	{
		CharacterSwitcher.Instance.InitiateSwitch();
	}

	public void SwitchPlayerWithoutPlayback()
	{
		CharacterSwitcher.Instance.InitiateSwitchWithoutPlayback();
	}

	public void UseSystemToSwitchPlayer(bool withPlayback, bool withAudio)
	{
		CharacterSwitcher.Instance.SystemSwitch(withPlayback, withAudio);
	}

	//Event
	private void OnSwitchPlayer(GameObject newPlayer)
	{
		// A new player named either Chicky or Butter lights the Chicky icon.
		if(newPlayer.name == "Chicky" || newPlayer.name == "Butter")
		{
			SetToChicky();
		}
		else if(newPlayer.name == "Cream")
		{
			SetToCream();
		}
	}

	//Internal
	private void SetToChicky()
	{
		foreach (GameObject button in UI_Buttons)
		{
			if(button.name == "Chicky")
			{
				button.GetComponent<tk2dSprite>().SetSprite("Character_butter_on");
			}
			
			if(button.name == "Cream")
			{
				button.GetComponent<tk2dSprite>().SetSprite("Character_cream_off");
			}
		}
	}

	private void SetToCream()
	{
		foreach (GameObject button in UI_Buttons)
		{
			if(button.name == "Chicky")
			{
				button.GetComponent<tk2dSprite>().SetSprite("Character_butter_off");
			}
			
			if(button.name == "Cream")
			{
				button.GetComponent<tk2dSprite>().SetSprite("Character_cream_on");
			}
		}
	}
	
	/// <summary>
	/// Acts on every collected button and sets both flags alike.
	/// </summary>
	public void SetVisible(bool condition)
	{
		if(condition)
		{
			foreach (GameObject button in UI_Buttons)
			{
				LeanTween.scale(button, Vector3.one, 0.2f);
				
				if(button.GetComponent<BoxCollider2D>() != null)
				{
					button.GetComponent<BoxCollider2D>().enabled = true;
				}
			}
			
			_chickyShown = true;
			_creamShown = true;
		}
		else
		{
			foreach (GameObject button in UI_Buttons)
			{
				LeanTween.scale(button, Vector3.zero, 0.2f);
				
				if(button.GetComponent<BoxCollider2D>() != null)
				{
					button.GetComponent<BoxCollider2D>().enabled = false;
				}
			}

			_chickyShown = false;
			_creamShown = false;
		}
	}

	//Custom 1
	public void SetVisibleChickyOnly(bool setToShow)
	{
		// Matching uses Contains, so objects like UIBackgroundChicky are shown and hidden along
		// with the icon.
		foreach (GameObject button in UI_Buttons)
		{
			if(button.name.Contains("Chicky"))
			{
				if(setToShow)
				{
					ZoomInThenNormal(button);

					EnableCollider(button);
				}
				else
				{
					HideIcon(button);
					
					DisableCollider(button);
				}
			}
		}
		
		_chickyShown = true;
	}

	//Custom 2
	public void SetVisibleCreamOnly(bool setToShow, bool setIconToLeft = false)
	{
		foreach (GameObject button in UI_Buttons)
		{
			if(button.name.Contains("Cream"))
			{
				if(setToShow)
				{
					ZoomInThenNormal(button);
					
					EnableCollider(button);
				}
				else
				{
					HideIcon(button);
					
					DisableCollider(button);
				}
			}
		}
		
		if(setIconToLeft)
		{
			SetCreamIconToTheLeft();
		}
		
		_creamShown = true;
	}

	//Internal
	private void SetCreamIconToTheLeft()
	{
		// If no Chicky or UIBackgroundChicky button was collected, the matching Cream objects move
		// to the origin.
		Vector3 chickyPosition = Vector3.zero;
		Vector3 chickyBG = Vector3.zero;
		
		foreach (GameObject button in UI_Buttons)
		{
			if(button.name.Equals("Chicky"))
			{
				chickyPosition = button.transform.position;
			}
			else if(button.name.Equals("UIBackgroundChicky"))
			{
				chickyBG = button.transform.position;
			}
		}

		foreach (GameObject button in UI_Buttons)
		{
			if(button.name.Equals("Cream"))
			{
				button.transform.position = chickyPosition;
			}
			else if(button.name.Equals("UIBackgroundCream"))
			{
				button.transform.position = chickyBG;
			}
		}
	}

	//Internal
	private void SetCreamIconToTheRight()
	{
		foreach (GameObject button in UI_Buttons)
		{
			if(button.name.Contains("Cream"))
			{
				// Each object whose name contains Cream slides 122.6514 units right over 0.2
				// seconds; the move is relative, so repeated calls keep moving them.
				LeanTween.moveX(button, button.transform.position.x + 122.6514f, 0.2f).setEase(LeanTweenType.easeOutQuad);
			}
		}
	}

	//Custom 3
	public void SetVisibleShowOther()
	{
		// Chicky takes priority: if it is flagged, Cream is revealed in place. Only when Chicky is
		// not flagged and Cream is does Cream slide right and Chicky appear.
		if(_chickyShown)
		{
			SetVisibleCreamOnly(true,false);
		}
		else if(_creamShown)
		{
			SetCreamIconToTheRight();
			
			SetVisibleChickyOnly(true);
		}
	}

	//Internal

	private IEnumerator HoldThenShowChicky(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		
		SetVisibleChickyOnly(true);
	}
	
	private void ZoomInThenNormal(GameObject target)
	{
		// Any running tween on the target, such as a hide that has not finished, gives way to the zoom.
		if(LeanTween.isTweening(target))
		{
			LeanTween.cancel(target);
		}

		// Overshoots to 1.5 scale over 0.2 seconds, then settles back to 1 over 0.1 seconds.
		LeanTween.scale( target, new Vector3(1.5f,1.5f,1.5f), 0.2f).onComplete = ()=>{
			LeanTween.scale( target, Vector3.one, 0.1f);

		};
	}
	
	private void HideIcon(GameObject target)
	{
		LeanTween.scale(target, Vector3.zero, 0.2f);
	}
	
	private void EnableCollider(GameObject target)
	{
		if(target.GetComponent<BoxCollider2D>() != null)
		{
			target.GetComponent<BoxCollider2D>().enabled = true;
		}
	}

	private void DisableCollider(GameObject target)
	{
		if(target.GetComponent<BoxCollider2D>() != null)
		{
			target.GetComponent<BoxCollider2D>().enabled = false;
		}
	}

	private void OnDestroy()
	{
		if(CharacterSwitcher.Instance != null)
		{
			// Unsubscribing keeps the singleton's event from calling into this destroyed
			// component.
			CharacterSwitcher.Instance.OnSwitchPlayer -= OnSwitchPlayer;
		}
		stageMaster = null;
		UI_Buttons = null;
	}
}
