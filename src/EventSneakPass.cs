/*
 * When the target player enters a horizontal range around this object, takes control away and
 * walks them to x = -138 with a bucket-walk animation. At the end it returns control and asks the
 * Scene5 stage master to start the bucket removal. The scene's left halt point and the given
 * halt-point object are switched off for the walk, and the object is switched back on afterwards.
 */
using UnityEngine;

public class EventSneakPass : CachedObject 
{	
	public GameObject targetPlayer;
	public GameObject disableHaltpoint;

	public float _triggerRange = 30.0f; // gameObject.x + range
	public float _tweenTime = 8.0f; // for player to move on the tween
	
	private bool _triggered = false;
	private InteractionBase interaction;
	
	// Use this for initialization
	void Start () 
	{
		interaction = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<InteractionBase>();
	}

	void Update()
	{
		if (targetPlayer.transform.position.x > CachedTransform.position.x - _triggerRange)
		{
			if (targetPlayer.transform.position.x < CachedTransform.position.x + _triggerRange && !_triggered)
			{
				SneakPass();
				// Set after the call and never cleared here, so the sneak pass happens once per
				// lifetime of this component.
				_triggered = true;
			}
		}
	}
	
	private void SneakPass()
	{
		tk2dSpriteAnimator anim = targetPlayer.GetComponent<tk2dSpriteAnimator>();
		Scene5 scene = this.interaction as Scene5;
		InputBlocker blocker = new InputBlocker();
		blocker.BlockAllInput();
		interaction.HideHandler();
		
		targetPlayer.GetComponent<Movement>().enabled = false;
		disableHaltpoint.SetActive(false);
		scene.OffLeftHaltPoint();
		
		anim.Play("BucketWalkSlow");
		
		// The walk always lasts _tweenTime seconds whatever the start x, so the walking speed
		// depends on how far the player is from -138.
		LeanTween.moveX(targetPlayer, -138.0f, _tweenTime).onComplete = delegate(){
			targetPlayer.GetComponent<Movement>().enabled = true;
			targetPlayer.GetComponent<Movement>().StopInPlace();
			disableHaltpoint.SetActive(true);
			scene.RequestTakeOffTheBucket();
		};
	}
	
	void OnDestroy()
	{
		targetPlayer = null;
		disableHaltpoint = null;
		interaction = null;
	}
}
