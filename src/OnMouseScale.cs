/*
 * Gives this object's first child a press bounce. On mouse down it shrinks to minScale in 0.1 s,
 * then springs elastically to maxScale over 0.6 s. Start replaces targetObj with the first child,
 * and any running tween on it is cancelled before the bounce restarts.
 */
using UnityEngine;

public class OnMouseScale : MonoBehaviour {
	
	public GameObject targetObj;
	
	public float minScale;
	public float maxScale;
	public float duration;

	// Use this for initialization
	void Start () {
		targetObj = transform.GetChild(0).gameObject;
	}
	
	void OnMouseDown() {
		PlayAll();
	}
	
	void OnMouseUp() {
	}
	
	private void ScaleDown() {
		if (LeanTween.isTweening(targetObj))
			LeanTween.cancel(targetObj);
		
		LeanTween.scale(targetObj, new Vector2(minScale, minScale), 0.1f).setEase(LeanTweenType.easeOutExpo);
	}
	
	private void ScaleUp() {
		if (LeanTween.isTweening(targetObj))
			LeanTween.cancel(targetObj);
		
		LeanTween.scale(targetObj, new Vector2(maxScale, maxScale), 0.6f).setEase(LeanTweenType.easeOutElastic);
	}
	
	private void PlayAll() {
		if (LeanTween.isTweening(targetObj))
			LeanTween.cancel(targetObj);
		
		LeanTween.scale(targetObj, new Vector2(minScale, minScale), 0.1f)
				.setEase(LeanTweenType.easeOutExpo)
				.onComplete = () => {
					LeanTween.scale(targetObj, new Vector2(maxScale, maxScale), 0.6f).setEase(LeanTweenType.easeOutElastic);
		};
		
	}

}
