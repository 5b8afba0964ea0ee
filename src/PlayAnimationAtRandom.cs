using UnityEngine;
using System.Collections;

/// <summary>
/// The tk2d counterpart of PlayAnimationAtRandomGAF: now and then, while its animator is idle, plays
/// one of its idle clips. Scenes stop it before a scripted clip and restart it afterwards.
/// </summary>
public class PlayAnimationAtRandom : MonoBehaviour {

	public float _minSeconds = 0.0f;
	public float _maxSeconds = 5.0f;
	// The idle clips to pick from; with none set, the animator's default clip plays.
	public string[] clips;

	private tk2dSpriteAnimator animator;

	// Use this for initialization
	void Start() {
		animator = GetComponent<tk2dSpriteAnimator>();
		// Polls every 5 seconds after a 1 second delay, as the GAF version does.
		InvokeRepeating("AnimationCaller", 1, 5);
	}

	private void AnimationCaller() {
		if (gameObject.activeInHierarchy && !animator.Playing) {
			StartCoroutine(PlayAnimationRandomly());
		}
	}

	private IEnumerator PlayAnimationRandomly() {
		yield return new WaitForSeconds(Random.Range(_minSeconds, _maxSeconds));
		CallAnimation();
	}

	private void CallAnimation() {
		if (clips.Length > 0) {
			animator.Play(clips[Random.Range(0, clips.Length)]);
		}
		else {
			animator.Play();
		}
	}

	public void StopAllRandomAnimations() {
		StopAllCoroutines();
		CancelInvoke();
		animator.Stop();
	}

	public void RestartRandomAnimations() {
		InvokeRepeating("AnimationCaller", Random.Range(_minSeconds, _maxSeconds), Random.Range(_minSeconds, _maxSeconds));
	}
}
