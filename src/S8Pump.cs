using UnityEngine;

/// <summary>
/// Pump prop whose sound is tied to being on screen.
/// </summary>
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
		// Leaving view fades the configured clip over 0.5 s.
		if (AudioController.IsPlaying(_audioClipName)) AudioController.Stop(_audioClipName, 0.5f);
	}

	/// <summary>
	/// Here the passed clip is played, not _audioClipName, so off-screen stopping covers only the
	/// configured clip.
	/// </summary>
	public void PlaySFX(string clipName)
	{
		if (_isVisible)
		{
			if (!AudioController.IsPlaying(clipName))
			{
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
