/*
 * Scripted character reactions. Two of them block input, hide the interaction handler, and pop an
 * emoticon bubble over the Player with a sound, then shrink the bubble and hand control back
 * through RequestReinstate. The third plays a struggle on the substitute named HangingChicky.
 */
using UnityEngine;

public class ExternalActionHandler {
	
	public void AnimationCreamyNeedWorm () {
		MasterScript masterScript = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<MasterScript>();
		InteractionBase interaction = masterScript.interaction;
		
		GameObject emoticonBubble = GameObject.FindGameObjectWithTag("Player").transform.FindChild("EmoticonBubble").gameObject;
		tk2dSpriteAnimator bubbleAnimator = emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>();
		
		InputBlocker inputBlocker = new InputBlocker();
		inputBlocker.BlockAllInput();
		
		interaction.HideHandler();
		
		// The bubble grows after a 0.5 s delay, while the bubble clip and the sound start at once.
		LeanTween.scale(emoticonBubble, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f);
		
		bubbleAnimator.Play("E_NeedWorm");
		
		AudioController.Play("S4_CreamNeedsWorm");
				
		bubbleAnimator.AnimationCompleted = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
			// The handler clears itself first, so later clips on this animator don't rerun the
			// shrink and the reinstate.
			bubbleAnimator.AnimationCompleted = null;
			// Interaction is reinstated only when the shrink ends, about 0.7 s after the clip
			// finishes (a 0.5 s delay plus a 0.2 s tween).
			LeanTween.scale(emoticonBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(0.5f).onComplete = () => {
				interaction.RequestReinstate(true);
			};
		};
	}
	
	public void AnimationCreamNeedsEnergy () {
		MasterScript masterScript = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<MasterScript>();
		InteractionBase interaction = masterScript.interaction;
		
		GameObject emoticonBubble = GameObject.FindGameObjectWithTag("Player").transform.FindChild("EmoticonBubble").gameObject;
		tk2dSpriteAnimator bubbleAnimator = emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>();
		
		GameObject.FindGameObjectWithTag("Player").GetComponent<tk2dSpriteAnimator>().Play("TiredYawn");
		
		InputBlocker inputBlocker = new InputBlocker();
		inputBlocker.BlockAllInput();
		
		interaction.HideHandler();
		
		LeanTween.scale(emoticonBubble, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f);
		
		bubbleAnimator.Play("E_NeedEnergy");
		
		AudioController.Play("E_NeedEnergy");
				
		bubbleAnimator.AnimationCompleted = delegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
			bubbleAnimator.AnimationCompleted = null;
			LeanTween.scale(emoticonBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(0.5f).onComplete = () => {
				interaction.RequestReinstate(true);
			};
		};
	}
	
	public void AnimationHangingChickyStruggles () {
		GameObject[] substitutes = GameObject.FindGameObjectsWithTag("Substitute");
		GameObject hangingChicky = null;
		
		// If several substitutes carry this name, the last match in the array is used.
		foreach (GameObject sub in substitutes) {
			if (sub.name.Equals("HangingChicky")) {
				hangingChicky = sub;
			}
		}
		
		// Returns early while the struggle clip is playing, so repeated calls don't restart it or
		// its sound.
		if (hangingChicky.GetComponent<tk2dSpriteAnimator>().IsPlaying("HangStruggle")) {
			return;
		}

		hangingChicky.GetComponent<tk2dSpriteAnimator>().Play("HangStruggle");
		hangingChicky.SendMessage("PlayWithSound");
		
	}
}
