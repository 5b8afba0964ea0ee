/*
 * Acts as a scene-wide hub for achievement page changes. Items call SendPageSignal and every
 * subscriber to OnPageChange reacts. OnScroll broadcasts page 0 when scrolling begins and then
 * debounces further calls.
 */
using UnityEngine;
using System.Collections;

public class MainMenuAchievementScroller : MonoBehaviour {

	private static MainMenuAchievementScroller instance;
	private bool _isScrolling;

	public delegate void OnAchievementPageChangedEvent(int pageNo);
	public event OnAchievementPageChangedEvent OnPageChange;

	public static MainMenuAchievementScroller Instance {
		get {
			if(instance == null){
				// Looked up on first use; stays null if the scene has no scroller.
				instance = FindObjectOfType(typeof(MainMenuAchievementScroller)) as MainMenuAchievementScroller;
			}
			return instance;
		}
	}

	public void SendPageSignal(int pageNo){
		OnPageChange(pageNo);
	}

	private void OnScroll(){
		// Page 0 is signalled once at scroll start; every call (re)starts the 0.5 second timer
		// before scrolling counts as stopped.
		if(!_isScrolling){
			OnPageChange(0);
			_isScrolling = true;
			StartCoroutine(WaitForNextCall());
		}
		else{
			// This also stops any other coroutine running on this component.
			StopAllCoroutines();
			StartCoroutine(WaitForNextCall());
		}
	}

	private IEnumerator WaitForNextCall(){
		yield return new WaitForSeconds(0.5f);
		_isScrolling = false;
		CustomLogger.Log("Scrolling stopped.");
	}

}
