/*
 * Fades the blackscreen sprite's alpha from 0 to 1 over half a second, then loads MainMenu when
 * the tween completes.
 */
using UnityEngine;

public class Splashscreen : MonoBehaviour {

	public GameObject blackscreen;
	tk2dSprite sprite;
	// Use this for initialization
	void Start () 
	{
		sprite = blackscreen.GetComponent<tk2dSprite>();

		LeanTween.value(gameObject, Alpha, 0, 1, 0.5f).onComplete = () =>
		{
			Application.LoadLevel("MainMenu");
		} ;
	}

	void Alpha(float value)
	{
		sprite.color = new Vector4(1,1,1,value);
	}
}
