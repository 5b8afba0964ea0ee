/*
 * Pulses a tk2dSprite while the object is enabled. Every 1.3 s (0.5 fade in, 0.1 pause, 0.5 fade
 * out, 0.2 gap) it tweens the alpha 0 to 1 to 0. Disabling stops the repeat and the tweens and
 * hides the sprite.
 */
using UnityEngine;

public class GlowLoop : MonoBehaviour {
	
	private tk2dSprite sprite;
	private float fadeTime = 0.5f;
	private float fadeDelay = 0.1f;
	
	void Awake () {
		sprite = GetComponent<tk2dSprite>();
	}
	
	void OnEnable () {
		sprite.color = new Vector4(1, 1, 1, 0);
		SetGlowLoop();
	}
	
	void OnDisable () {
		CancelInvoke("LoopGlow");
		StopAllCoroutines();
		LeanTween.cancel(this.gameObject);
		sprite.color = new Vector4(1, 1, 1, 0);
	}
	
	public void SetGlowLoop () {
		InvokeRepeating("LoopGlow", 0.2f, fadeTime * 2 + fadeDelay + 0.2f);
	}
	
	void LoopGlow () {
		LeanTween.cancel(this.gameObject);
		LeanTween.value(this.gameObject, GlowAt, 0f, 1f, fadeTime).onComplete = () => {
			LeanTween.value(this.gameObject, GlowAt, 1f, 0f, fadeTime).setDelay(fadeDelay);
		};
	}
	
	void GlowAt (float value) {
		if (sprite != null) {
			sprite.color = new Vector4(1f, 1f, 1f, value);
		}
	}
}
