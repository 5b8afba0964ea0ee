using UnityEngine;
using System.Collections;

/// <summary>
/// Skips the story bubble the player is watching: its clip jumps to its last frame, so the scene's
/// completion handlers hide the bubble and give control back as they would at its natural end.
/// </summary>
public class SkipBubbleAnimation : SelfCreatedSingleton<SkipBubbleAnimation> {

	// The story bubbles hide at this scale or below.
	private const float HIDDEN_SCALE = 0.001f;

	public delegate void OnAnimationSkipEvent();
	public event OnAnimationSkipEvent OnAnimationSkip;

	public void SkipAnimation() {
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		Transform bubble = player.transform.FindChild("StoryBubble");
		tk2dSpriteAnimator story = bubble.GetComponentInChildren<tk2dSpriteAnimator>();
		story.PlayFromFrame(story.CurrentClip.name, story.CurrentClip.frames.Length - 1);

		// MovementCoordinates turned the walk off while the story played; the walk tapped for comes
		// once the bubble is hidden, after the scene's reinstate has cleared the player's clip handlers.
		StartCoroutine(EnableWalkWhenHidden(player.GetComponent<Movement>(), bubble));

		if (OnAnimationSkip != null) {
			OnAnimationSkip();
		}
	}

	IEnumerator EnableWalkWhenHidden(Movement movement, Transform bubble) {
		while (bubble != null && (LeanTween.isTweening(bubble.gameObject) || bubble.localScale.x > HIDDEN_SCALE)) {
			yield return null;
		}
		if (movement != null) {
			movement.enabled = true;
		}
	}
}
