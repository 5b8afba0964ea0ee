/*
 * On start, logs the GameObject of each tk2dSpriteAnimator that Resources.FindObjectsOfTypeAll
 * returns, inactive ones included.
 */
using UnityEngine;

public class FindThis : MonoBehaviour {

	private tk2dSpriteAnimator[] subjects;

	void Start () 
	{
		subjects = Resources.FindObjectsOfTypeAll(typeof(tk2dSpriteAnimator)) as tk2dSpriteAnimator[];
		foreach(tk2dSpriteAnimator sub in subjects)
		{
			CustomLogger.Log(sub.gameObject);
		}
	}

}
