/*
 * Turns a tapped achievement page marker into a page signal. On each signal, markers that don't
 * match are dimmed, and the shared container slides to the matching marker's focus point. Each
 * marker's object name must parse as an integer page number.
 */
using UnityEngine;

public class MainMenuAchievementScrollerItem : MonoBehaviour {

	public GameObject container;
	public float localFocusPoint;

	void Start(){
		if(MainMenuAchievementScroller.Instance != null){
			// Removing before adding keeps the handler from being attached twice.
			MainMenuAchievementScroller.Instance.OnPageChange -= OnAchievementPageChanged;
			MainMenuAchievementScroller.Instance.OnPageChange += OnAchievementPageChanged;
		}
	}

	private void OnMouseDown(){
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		// Checks that the point raycast hits this object and not an overlapping collider.
		if(hit.collider != null && hit.transform.gameObject == gameObject){
			MainMenuAchievementScroller.Instance.SendPageSignal(int.Parse(gameObject.name));
			AudioController.Play("OnTap");
		}
	}

	private void OnAchievementPageChanged(int pageNo){

		if(!gameObject.name.Equals(pageNo.ToString())){
			// For example, marker "2" on signal 0 drops to an alpha of 0.3921.
			gameObject.GetComponent<tk2dSprite>().color = new Vector4(1f, 1f, 1f, 0.3921f);
		}
		else{
			gameObject.GetComponent<tk2dSprite>().color = Vector4.one;
			// Cancelling first stops an earlier slide from fighting the new one.
			if(LeanTween.isTweening(container)){
				LeanTween.cancel(container);
			}
			LeanTween.moveLocalX(container, localFocusPoint, 0.3f).setEase(LeanTweenType.easeOutQuad);
		}

	}
}
