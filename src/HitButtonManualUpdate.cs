using UnityEngine;

/// <summary>
/// Sits beside a HitButton whose manualUpdate is on: the button is then bound to one character, the
/// allowed target; its range is measured on that character, and it is offered only while that
/// character is the one the player controls.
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
