/*
 * Drives one worm that digs out when EventWorm broadcasts its queueNo and digs back in once the
 * tracked character walks within range. After digging in, it reports its queueNo so the
 * coordinator moves on to the next worm. _hasAppeared links the two paths: Unburrow sets it, and
 * Update reacts only while it is set.
 */
using UnityEngine;

public class WormIndividual : CachedObject {
	
	public int leftRange = 40;
	public int rightRange = 40;
	public int queueNo;
	
	public bool _hasAppeared = false;
	public bool _trigger = false;
	
	private Transform player;
	
	// Use this for initialization
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player").transform;
		// When the active player is Cream, the worm tracks the inactive player instead.
		if (player.name.Equals("Cream"))
			player = GameObject.FindGameObjectWithTag("InactivePlayer").transform;
		
		if (EventWorm.Instance != null)
		{
			EventWorm.Instance.OnBurrow -= OnBurrow;
			EventWorm.Instance.OnBurrow += OnBurrow;
		}
	}
	
	void Update()
	{
		if (player.position.x > CachedTransform.position.x - leftRange)
		{
			// Burrow clears _hasAppeared, so this fires once per appearance. With the worm at x =
			// 200 and both ranges at 40, the player must be strictly between 160 and 240.
			if (player.position.x < CachedTransform.position.x + rightRange && _hasAppeared)
			{
				Burrow();
				EventWorm.Instance.NotifyAllWorms(queueNo);
			}
		}
	}
	
	void OnDestroy()
	{
		if (EventWorm.Instance != null)
		{
			EventWorm.Instance.OnBurrow -= OnBurrow;
		}
		player = null;
	}
	
	void OnBurrow(int lineup)
	{
		if (lineup == queueNo)
		{
			// If the player is already in range when this worm's turn comes, the turn is passed on
			// and the worm does not appear.
			if (player.position.x > CachedTransform.position.x - leftRange)
			{
				if (player.position.x < CachedTransform.position.x + rightRange)
				{
					EventWorm.Instance.NotifyAllWorms(queueNo);
					return;
				}
			}
			Unburrow();
		}
	}
	
	public void Burrow()
	{
		_hasAppeared = false;
		
		CachedTransform.GetComponent<tk2dSpriteAnimator>().Play("S4_WormDigIn");
		CachedTransform.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			CachedTransform.GetComponent<tk2dSpriteAnimator>().Stop();
			CachedTransform.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
		};
	}
	
	public void Unburrow()
	{
		// The renderer is switched on so that a hidden worm becomes visible when it digs out.
		if (!renderer.enabled)
			renderer.enabled = true;
		
		_hasAppeared = true;
		CachedTransform.GetComponent<tk2dSpriteAnimator>().Play("S4_WormDigOut");
		AudioController.Play("S4_WormDigOut");
		
		// Once the dig-out clip completes, the worm switches to its idle clip and unhooks this
		// handler.
		CachedTransform.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
		{
			CachedTransform.GetComponent<tk2dSpriteAnimator>().Play("S4_WormIdle");
			CachedTransform.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
		};
	}
}
