using UnityEngine;

/// <summary>
/// Skips the story bubble the player is watching: its clip jumps to its last frame, so the scene's
/// completion handlers hide the bubble and give control back as they would at its natural end.
/// </summary>
public class SkipBubbleAnimation : SelfCreatedSingleton<SkipBubbleAnimation> {

	public delegate void OnAnimationSkipEvent();
	public event OnAnimationSkipEvent OnAnimationSkip;

	public void SkipAnimation() {
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		tk2dSpriteAnimator story = player.transform.FindChild("StoryBubble").GetComponentInChildren<tk2dSpriteAnimator>();
		story.PlayFromFrame(story.CurrentClip.name, story.CurrentClip.frames.Length - 1);

		// MovementCoordinates turned the walk off while the story played; the skip gives it back.
		player.GetComponent<Movement>().enabled = true;

		if (OnAnimationSkip != null) {
			OnAnimationSkip();
		}
	}
}
