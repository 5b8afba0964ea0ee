/*
 * Sets the tk2dSprite's alpha to startingAlpha on Start. Fade tweens the alpha between two values
 * with LeanTween, and the RGB stays white.
 */
using UnityEngine;

public class AlphaTweener : MonoBehaviour {
	
	public float startingAlpha = 1f;
	
	private void Start () {
		gameObject.GetComponent<tk2dSprite>().color = new Vector4(1f, 1f, 1f, startingAlpha);
	}
	
	public void Fade (float initialAlpha, float finalAlpha, float time) {
		LeanTween.value(gameObject, FloatFunction, initialAlpha, finalAlpha, time);
	}
	
	private void FloatFunction(float value) {
		gameObject.GetComponent<tk2dSprite>().color = new Vector4(1f, 1f, 1f, value);
	}
}
