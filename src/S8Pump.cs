/*
 * Plays pump sounds only while the pump is on screen and fades the clip stored in _audioClipName
 * over 0.5 s when the pump leaves view.
 */
using UnityEngine;

public class S8Pump : MonoBehaviour 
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

	/// <summary>
	/// The passed clip becomes _audioClipName, so off-screen stopping covers the clip played last.
	/// </summary>
	public void PlaySFX(string clipName)
	{
		if (_isVisible)
		{
			// The check uses the requested clip, so a different clip can start while another is
			// still playing.
			if (!AudioController.IsPlaying(clipName))
			{
				_audioClipName = clipName;
				AudioController.Play(clipName);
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
