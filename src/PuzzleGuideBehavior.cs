using UnityEngine;

/// <summary>
/// This holds the behavior of the mini-guide that is enabled in most puzzles of scene 8.
/// </summary>
public class PuzzleGuideBehavior : MonoBehaviour {
	
	void Start() {
		this.anim = GetComponent<GAFMovieClip>();
		this.collider = GetComponent<BoxCollider2D>();
		// The guide starts shrunk to 0.0001 so it is effectively invisible until ActivateGuide
		// scales it to one.
		transform.localScale = new Vector3(0.0001f, 0.0001f, 0.5f);
		// Once the guide animation stops, the guide hides itself 0.5 seconds later.
		anim.on_stop_play += this.AutoHideGuide;
	}
	
	/// <summary>
	/// When touchdown is released on mini-guide, show or hide the mini-guide.
	/// </summary>
	void OnMouseUp() {
		RaycastHit2D hit = Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if(hit.collider != null) {
			if(hit.transform.gameObject == this.gameObject) {
				if(_isGuiding) {
					DeactivateGuide();
				} else {
					ActivateGuide();
				}
			} 
		}
	}
	
	/// <summary>
	/// This is invoked from puzzle_scripts that requests the mini-guide whether to hide or show; this is cos some input tells that the player is still confused after a while.
	/// </summary>
	public void SendMessageToGuide() {
		if(_isGuiding) {
			DeactivateGuide();
		} else {
			ActivateGuide();
		}
	}
	
	/// <summary>
	/// Activates the guide; scene 8 has a collider in front of puzzle_6, so we have to disable if needed in case the mini-guide overlaps with puzzle_6.
	/// </summary>
	public void ActivateGuide() {
		// Only Scene8 holds a P6TouchController, so the key-collider handling is limited to it.
		if(Application.loadedLevelName.Equals("Scene8")) {
			P6TouchController tc = GameObject.FindObjectOfType<P6TouchController>();
						
			// if you can drag, we don't want to allow this. the user knows what he's doing. so return!
			if(tc.AllowDrag) return;
			
			// else temporarily deactivate the polygon collider; it will be unlocked if we call DeactivateGuide.
			tc.SetKeyPolyCollider(false);
		}
		
		_isGuiding = true;
		
		// cancel old tween if needed
		if(LeanTween.isTweening(this.gameObject))
			LeanTween.cancel(this.gameObject);
		
		// The animation and the collider start only after the scale-up completes; cancelling the
		// tween skips both.
		LeanTween.scale(gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutQuad).onComplete = () => {
			anim.gotoAndPlay(0);
			UpdateCollider();
		};
	}
	
	/// <summary>
	/// Automatically hide the guide after the animation has been finished.
	/// </summary>
	/// <param name='_Clip'>
	/// GAF animation class that is currently being played.
	/// </param>
	void AutoHideGuide(GAFMovieClip _Clip) {
		LeanTween.delayedCall(gameObject, 0.5f, () => {
			DeactivateGuide();
		});
	}
	
	/// <summary>
	/// This is invoked from puzzle_scripts or ActivateGuide to deactivate the mini-guide.
	/// </summary>
	public void DeactivateGuide() {
		// The collider is turned off first so a tap during the shrink cannot toggle the guide
		// again.
		_isGuiding = false;
		
		UpdateCollider();
		
		// cancel old tween if needed
		if(LeanTween.isTweening(this.gameObject))
			LeanTween.cancel(this.gameObject);
		
		anim.gotoAndStop(0);
		
		P6TouchController tc = GameObject.FindObjectOfType<P6TouchController>();
		
		LeanTween.scale(gameObject, new Vector3(0.0001f, 0.0001f), 0.3f).setEase(LeanTweenType.easeOutQuad);
		if(Application.loadedLevelName.Equals("Scene8")) {
			// Turns the key collider back on after ActivateGuide disabled it.
			if(!GameObject.FindObjectOfType<PolygonCollider2D>().enabled)
				tc.SetKeyPolyCollider(true);
		}
	}
	
	/// <summary>
	/// Updates the collider; if the guide is active, activate the collider; otherwise, deactivate the collider.
	/// </summary>
	void UpdateCollider() {
		collider.enabled = _isGuiding;
	}
	
	/// <summary>
	/// Gets whether the the guide is guiding or not.
	/// </summary>
	public bool IsGuiding() {
		return _isGuiding;
	}
	
	public Camera cam;
	public int puzzleID; // determines what puzzle the mini-guide is part of; please take note, this has to be manually assigned at the editor
	
	private GAFMovieClip anim; // animation of the mini-guide
	private BoxCollider2D collider; // the collider of the mini-guide
	private bool _isGuiding; // determines whether the guide is active or not.
}
