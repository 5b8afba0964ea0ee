/*
 * Sets Time.timeScale to _timescale while the right arrow key or this object is held, and back to
 * 1 on release; an object named ToScene7 loads Scene7 on press instead.
 */
using UnityEngine;

public class Timescaler : MonoBehaviour 
{	
	public float _timescale;

	void Update()
	{
		//For testing only
		if(_timescale > 0 && Input.GetKeyDown(KeyCode.RightArrow))
		{
			Time.timeScale = _timescale;
		}
		else if(Input.GetKeyUp(KeyCode.RightArrow))
		{
			Time.timeScale = 1;
		}
	}

	void OnMouseDown()
	{
		if(name.Equals("ToScene7"))
		{
			LoadScreenInitializer lsi = gameObject.AddComponent<LoadScreenInitializer>();
			lsi.LoadLevel("Scene7");
		}
		else
		{
			GetComponent<tk2dSprite>().SetSprite("Menu_ArrowBtn_On");
			Time.timeScale = _timescale;
		}
	}

	void OnMouseUp()
	{
		// This also runs for ToScene7, swapping its sprite back.
		GetComponent<tk2dSprite>().SetSprite("Menu_ArrowBtn");
		Time.timeScale = 1;
	}
}
