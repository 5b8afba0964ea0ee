/*
 * Plays the farmer's configured clip only while the farmer is on screen, and fades that clip out
 * over 0.5 s once it leaves view.
 */
using UnityEngine;

public class S8Farmer : MonoBehaviour 
{
	public string _audioClipName;
	public bool _isVisible = false;
	
	private Scene8 scene;

	private void Awake()
	{
		scene = FindObjectOfType(typeof(Scene8)) as Scene8;
	}
	
	private void OnBecameVisible()
	{
		_isVisible = true;
	}
	
	private void OnBecameInvisible()
	{
		_isVisible = false;
		if (AudioController.IsPlaying(_audioClipName)) AudioController.Stop(_audioClipName, 0.5f);
	}
	
	public void PlaySFX(string clipName)
	{
		// Does nothing off screen or while _audioClipName is already playing, so calls never
		// overlap the clip.
		if (_isVisible)
		{
			if (!AudioController.IsPlaying(_audioClipName))
			{
				AudioController.Play(_audioClipName);
			}
		}
	}
	
	private void StopSound()
	{
		AudioController.Stop(_audioClipName);
	}

	private void OnDestroy()
	{
		scene = null;
	}
}
