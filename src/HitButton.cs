using UnityEngine;

/// <summary>
/// A tappable spot of a stage, on a floor (tag FirstFloorButton, SecondFloorButton or
/// ThirdFloorButton). Its name is the job the scene script runs: a tap hands the button to the
/// StageMaster's InteractionBase.Tap.
/// 
/// A button shows, and takes taps, only while everything allows it:
/// - its condition (SetCondition): whether the story offers it now;
/// - its floor (EnableButton/DisableButton): the player stands on its floor, and it is not used up;
/// - the scene (ForceDisappear/ForceAppear): hidden while an action runs, shown again after it;
/// - the range: the active character stands within leftRange to the left and rightRange to the right
///   of it. With manualUpdate the button is bound to HitButtonManualUpdate's allowed target: the range
///   is measured on that character, and the button is offered only while it is the one played. A
///   button hidden by ForceDisappear comes back by itself once the character has left its range and
///   walks in again.
/// </summary>
public class HitButton : MonoBehaviour {

	private const float APPEAR_TIME = 0.2f;

	public bool condition = true;
	public float leftRange = Mathf.Infinity;
	public float rightRange = Mathf.Infinity;
	public bool manualUpdate;

	private bool _floorEnabled;
	private bool _forcedHidden;
	private bool _shown = true;

	public void SetCondition(bool condition) {
		this.condition = condition;
		Refresh();
	}

	public void EnableButton() {
		_floorEnabled = true;
		Refresh();
	}

	public void DisableButton() {
		_floorEnabled = false;
		Refresh();
	}

	public void ForceAppear() {
		_forcedHidden = false;
		Refresh();
	}

	public void ForceDisappear() {
		_forcedHidden = true;
		Refresh();
	}

	void Start() {
		// Buttons start as the scene sets them, without the appear tween.
		_shown = IsAllowed();
		transform.localScale = _shown ? Vector3.one : Vector3.zero;
		GetComponent<Collider2D>().enabled = _shown;
	}

	void Update() {
		if (!manualUpdate) {
			Refresh();
		}
	}

	void OnMouseUp() {
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		// The tap counts only if released over this button.
		if (_shown && hit.collider != null && hit.transform.gameObject == gameObject) {
			GameObject.FindGameObjectWithTag("StageMaster").GetComponent<MasterScript>().interaction.Tap(gameObject);
		}
	}

	private bool InRange() {
		GameObject player = manualUpdate ? GetComponent<HitButtonManualUpdate>()._allowedTarget : GameObject.FindGameObjectWithTag("Player");
		if (player == null) {
			return true;
		}
		float x = player.transform.position.x;
		return x >= transform.position.x - leftRange && x <= transform.position.x + rightRange;
	}

	private bool IsAllowed() {
		bool inRange = InRange();
		if (!inRange) {
			_forcedHidden = false;
		}
		return condition && _floorEnabled && !_forcedHidden && inRange && IsForPlayer();
	}

	private bool IsForPlayer() {
		return !manualUpdate || GetComponent<HitButtonManualUpdate>()._allowedTarget == GameObject.FindGameObjectWithTag("Player");
	}

	internal void Refresh() {
		bool show = IsAllowed();
		if (show == _shown) {
			return;
		}
		_shown = show;
		GetComponent<Collider2D>().enabled = show;
		LeanTween.cancel(gameObject);
		LeanTween.scale(gameObject, show ? Vector3.one : Vector3.zero, APPEAR_TIME).setEase(LeanTweenType.easeOutQuad);
	}
}
