/*
 * Tracks whether the hanging chicky is on screen, asks Scene7 for its struggle sound only while it
 * is visible and animating, and fades that sound out over 0.5 s when it leaves view.
 */
using UnityEngine;

public class S7HangingChicky : MonoBehaviour 
{
	private bool _isVisible = false;
	
	private Scene7 scene;
	private tk2dSpriteAnimator anim;

	private void Start()
	{
		scene = FindObjectOfType(typeof(Scene7)) as Scene7;
		anim = GetComponent<tk2dSpriteAnimator>();
	}
	
	private void OnBecameVisible()
	{
		_isVisible = true;
	}
	
	private void OnBecameInvisible()
	{
		_isVisible = false;
		if (AudioController.IsPlaying("S7_ChickyStruggleInRope")) AudioController.Stop("S7_ChickyStruggleInRope", 0.5f);
	}
	
	public void PlayWithSound()
	{
		if (_isVisible && anim.IsPlaying(anim.CurrentClip))
		{
			if (!AudioController.IsPlaying("S7_ChickyStruggleInRope")) scene.PlayChickyStruggleInRopeSFX();
		}
	}
	
	private void OnDestroy()
	{
		scene = null;
		anim = null;
	}
}
