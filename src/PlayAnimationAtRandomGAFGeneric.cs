using UnityEngine;
using System.Collections;

/// <summary>
/// The generic form of PlayAnimationAtRandomGAF, for clips that are not sliding-puzzle pieces: now
/// and then, while the clip is idle, plays again the sequence it started with. P2CreamGAFAnim stops
/// it before Cream's own clips and restarts it after them.
/// </summary>
public class PlayAnimationAtRandomGAFGeneric : MonoBehaviour {

	public float _minSeconds = 0.0f;
	public float _maxSeconds = 5.0f;

	private GAFMovieClip animator;
	private GAFSequenceData originalClip;

	// Use this for initialization
	void Start() {
		animator = GetComponent<GAFMovieClip>();
		originalClip = animator.currentSequence;
		// Polls every 5 seconds after a 1 second delay, as the puzzle-piece version does.
		InvokeRepeating("AnimationCaller", 1, 5);
	}

	private void AnimationCaller() {
		if (gameObject.activeInHierarchy && !animator.isPlaying()) {
			StartCoroutine(PlayAnimationRandomly());
		}
	}

	private IEnumerator PlayAnimationRandomly() {
		yield return new WaitForSeconds(Random.Range(_minSeconds, _maxSeconds));
		animator.setSequence(originalClip.name, true);
	}

	/// <summary>
	/// Stops the schedule; with stopCurrent, the clip playing now stops too.
	/// </summary>
	public void StopAllRandomAnimations(bool stopCurrent) {
		StopAllCoroutines();
		CancelInvoke();
		if (stopCurrent) {
			animator.stop();
		}
	}

	public void RestartRandomAnimations() {
		if (IsInvoking("AnimationCaller")) {
			CancelInvoke("AnimationCaller");
		}
		InvokeRepeating("AnimationCaller", Random.Range(_minSeconds, _maxSeconds), Random.Range(_minSeconds, _maxSeconds));
	}
}
