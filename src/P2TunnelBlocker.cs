/*
 * Plays a rubble animation and sound when an object named Queen leaves this trigger collider;
 * Reset stops it and rewinds to the first frame.
 */
using UnityEngine;

public class P2TunnelBlocker : MonoBehaviour {
	private tk2dSpriteAnimator _animator;

	#region MonoBehaviour Methods
	private void Start () {
		_animator = GetComponent<tk2dSpriteAnimator>();
	}

	private void OnTriggerExit2D(Collider2D collider){
		if (collider.name.Equals("Queen")) {
			_animator.Play();
			AudioController.Play("P2_Rubbles");
		}
	}
	#endregion
	#region Public Methods
	public void Reset(){
		_animator.Stop();
		_animator.SetFrame(0); //set back to initial frame
	}
	#endregion
}
