using UnityEngine;

/// <summary>
/// The hen house's light switch (the object named "Switch"): each tap turns the light on or off.
/// Played with ten times, the bulb fuses and the switch does nothing more; that earns "Burn Out"
/// (ACH_01, "Next time, don't play with the switch."). The state is kept in the PersistentScript,
/// so that the hen house looks the same in Scene3.
/// </summary>
public class Clickable : MonoBehaviour {

	private const int CLICKS_TO_FUSE = 10;
	private const string SWITCH_ON = "Switch_On";
	private const string SWITCH_OFF = "Switch_Off";

	public int _clickedTimes;
	private bool _isOn;

	private void OnMouseUp() {
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if (hit.collider == null || hit.transform.gameObject != gameObject || _clickedTimes >= CLICKS_TO_FUSE) {
			return;
		}

		_clickedTimes++;

		if (_clickedTimes == CLICKS_TO_FUSE) {
			_isOn = false;
			GetComponent<tk2dSprite>().SetSprite(SWITCH_OFF);
			FindObjectOfType<Settings>().RewardAchievement("ACH_01");
		}
		else if (_isOn) {
			_isOn = false;
			GetComponent<tk2dSprite>().SetSprite(SWITCH_OFF);
		}
		else {
			ClickableSwitch();
		}

		// Scene3 resumed from the menu has no Persistent object (Scene1 makes it): the switch works
		// on and keeps its state only where that object exists.
		GameObject keeper = GameObject.FindGameObjectWithTag("Persistent");
		if (keeper != null) {
			PersistentScript persistent = keeper.GetComponent<PersistentScript>();
			persistent.SwitchIsOn = _isOn;
			persistent._lightbulbIsFused = _clickedTimes == CLICKS_TO_FUSE;
		}
	}

	/// <summary>
	/// Turns the light on.
	/// </summary>
	public void ClickableSwitch() {
		_isOn = true;
		GetComponent<tk2dSprite>().SetSprite(SWITCH_ON);
	}
}
