using UnityEngine;

/// <summary>
/// Turns this object to face the active character (tag "Player"). Scenes switch it off while a
/// cutscene turns the characters themselves. With the passive player check on (Scene8), the
/// inactive character (tag "InactivePlayer") also turns to face the active one.
/// </summary>
public class LookAtActiveChar : MonoBehaviour {

	private bool _checkPassivePlayer;

	void Update() {
		GameObject active = GameObject.FindGameObjectWithTag("Player");
		if (active == null) {
			return;
		}

		Face(gameObject, active);

		if (_checkPassivePlayer) {
			GameObject passive = GameObject.FindGameObjectWithTag("InactivePlayer");
			if (passive != null) {
				Face(passive, active);
			}
		}
	}

	public void EnablePassivePlayerDirectionCheck(bool enable) {
		_checkPassivePlayer = enable;
	}

	/// <summary>
	/// Sprites face right unflipped. A character is only turned while it stands, so that a walk keeps
	/// the direction Movement gives it.
	/// </summary>
	private void Face(GameObject looker, GameObject target) {
		if (looker == target) {
			return;
		}

		bool faceLeft = target.transform.position.x < looker.transform.position.x;
		Movement movement = looker.GetComponent<Movement>();

		if (movement != null) {
			if (!movement.IsWalking() && movement.IsFacingRight() == faceLeft) {
				movement.FlipSprite(faceLeft);
			}
		}
		else {
			looker.GetComponent<tk2dSprite>().FlipX = faceLeft;
		}
	}
}
