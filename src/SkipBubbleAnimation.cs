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
		// once the bubble is hidden and the scene has given control back: its reinstate clears the
		// player's clip handler, which a walk would otherwise drop.
		StartCoroutine(EnableWalkWhenHidden(player.GetComponent<Movement>(), player.GetComponent<tk2dSpriteAnimator>(), bubble));

		if (OnAnimationSkip != null) {
			OnAnimationSkip();
		}
	}

	IEnumerator EnableWalkWhenHidden(Movement movement, tk2dSpriteAnimator anim, Transform bubble) {
		while (bubble != null && (LeanTween.isTweening(bubble.gameObject) || bubble.localScale.x > HIDDEN_SCALE)) {
			yield return null;
		}
		while (anim != null && anim.AnimationCompleted != null) {
			yield return null;
		}
		if (movement != null) {
			movement.enabled = true;
		}
	}
}
