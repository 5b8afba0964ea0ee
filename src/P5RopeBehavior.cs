/*
 * Holds a rope's selected flag and tints its tk2d sprite green when selected and white otherwise;
 * ToggleSelection flips the flag through SetSelected.
 */
using UnityEngine;

public class P5RopeBehavior : MonoBehaviour {

	public bool _selected = false;

	public void ToggleSelection()
	{
		if (!_selected) 
		{
			SetSelected(true);
		}
		else 
		{
			SetSelected(false);
		}
	}

	public bool IsSelected()
	{
		return _selected;
	}

	public void SetSelected(bool status)
	{
		_selected = status;
		
		if (_selected) 
		{
			GetComponent<tk2dSprite>().color = new Vector4(.4f, .8f, .6f, 1);
		}
		else 
		{
			GetComponent<tk2dSprite>().color = Vector4.one;
		}
	}
}
