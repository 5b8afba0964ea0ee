/*
 * Handles one fly in Scene7. A click squashes it, drops it 110 units and reports it to the scene
 * through UpdateAchievementCriteria. Unity's renderer callbacks set the visibility flag, and
 * leaving view fades the fly's clip out over 0.5 s.
 */
using UnityEngine;

public class S7Flies : MonoBehaviour 
{
	public string _audioClipName;
	public bool _isVisible = false;
	public int flyNo;
	public bool _isWhacked = false;

	private Scene7 scene;
	private tk2dSpriteAnimator anim;

	private void Awake()
	{
		scene = FindObjectOfType(typeof(Scene7)) as Scene7;
		anim = GetComponent<tk2dSpriteAnimator>();
	}

	private void OnMouseUp()
	{
		var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		// Ignores the release when another object's collider is first under the pointer.
		if (hit.collider != null && hit.transform.gameObject != gameObject)
			return;
		
		AudioController.Play("S7_FlySquash");

		// With the collider off and _isWhacked set, a fly can't be squashed twice, and IsDead
		// reports true from here on.
		GetComponent<BoxCollider2D>().enabled = false;
		_isWhacked = true;

		// stop animation
		GetComponent<tk2dSpriteAnimator>().Stop();

		// drop
		LeanTween.moveLocalY(gameObject, transform.position.y - 110f, 0.7f).setEase(LeanTweenType.easeOutQuad);

		// The scene receives this GameObject after _isWhacked is already true.
		scene.UpdateAchievementCriteria(gameObject);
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

	public void PlayWithSound()
	{
		// Starts the clip only while the fly is on screen and its animator is playing. The clip
		// must also not be playing already, so repeated calls don't stack copies.
		if (_isVisible && anim.IsPlaying(anim.CurrentClip))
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

	public bool IsDead()
	{
		return _isWhacked;
	}
	
	private void OnDestroy()
	{
		scene = null;
		anim = null;
	}
}
