using UnityEngine;

/// <summary>
/// Sits beside a HitButton whose manualUpdate is on: the button's range is then measured against
/// one character, the allowed target, whichever character the player controls.
/// </summary>
public class HitButtonManualUpdate : MonoBehaviour {

	public GameObject _allowedTarget;

	void Update() {
		UpdateRange();
	}

	public void UpdateRange() {
		GetComponent<HitButton>().Refresh();
	}
}
