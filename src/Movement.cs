using UnityEngine;

/// <summary>
/// Moves the character along x toward the last tapped destination, clamped to floor or custom
/// limits, and drives walk animations and sounds under one of two mechanics.
/// </summary>
public class Movement : CachedObject
{
	public const int SPECIALTRIGGER_DONOTHING = 0;

	//Mechanic setting for cutscenes
	private const int ALPHA = 1;
	private const int BETA = 2;

	public const int NORMAL_LIBRARY = 0;
	public const int PUSHEGG_LIBRARY = 1;
	public const int BUCKET_LIBRARY = 2;
	public const int PLATE_LIBRARY = 3;
	public const int PLATEWITHMILK_LIBRARY = 4;
	public const int EGGCRACKED_LIBRARY = 5;

	public float speed = 1f;
	public int floorLevel = 1;
	public bool canMove = true;
	public bool facingRight = true;
	public bool isWalking = false;
	public bool hasStopped = false;

	/// <summary>
	/// BETA drives animations every frame from isWalking; ALPHA starts a walk once and chains
	/// follow-up clips through AnimationCompleted.
	/// </summary>
	private int currentMechanic = BETA;
	public ClampType clampType = ClampType.UseFloorClamps;
	public float leftBoundary;
	public float rightBoundary;

	public int walkLibrary = NORMAL_LIBRARY;

	public GameObject storyBubble;
	public AudioClip walkSFX = null;
	AudioObject walkSubItem = null;
	float[] overrideClamps;

	public bool _specialTrigger = false;
	public int _specialTriggerCode = SPECIALTRIGGER_DONOTHING;
	Vector3 destination;
	GameObject[] snappingSpots;
	MasterScript stageMaster;
	tk2dSpriteAnimator anim;
	StageData stageData;
	EggAddOnMovement eggAddOn;

	// Use this for initialization
	void Start ()
	{
		//Set references	
		stageMaster = GameObject.FindGameObjectWithTag("StageMaster").gameObject.GetComponent<MasterScript>();

		stageData = new StageData(); //Used to fetch floorClamps in ClampPosition();
		anim = GetComponent<tk2dSpriteAnimator>();

		// Load Stage Snappingspot into an array of gameObjects
		// So the Player can easily perform a check toSnap() and the StageClear can then position the chara onto a desired SnappingSpot
		snappingSpots = GameObject.FindGameObjectsWithTag("SnappingSpot");

		// Overriding Clamps for Bucket SFX
		overrideClamps = new float[]{ leftBoundary, rightBoundary };

		eggAddOn = GetComponent<EggAddOnMovement>();
		destination = this.transform.position;

		// Add walkSFX to Character Category of AudioController
		AudioController.AddToCategory(AudioController.GetCategory("CharacterSFX"), walkSFX, walkSFX.name);
		// Looping per subitem lets the beta walk sound be paused and resumed instead of restarted;
		// SetMechanic(ALPHA) turns looping off.
		AudioController.GetAudioItem(walkSFX.name).Loop = AudioItem.LoopMode.LoopSubitem;
	}

	void Update ()
	{
		// Any slowed or paused time scale freezes movement and animation handling entirely.
		if(Time.timeScale < 1f)
		{
			return;
		}

		if(canMove)
		{		
			// Exact float equality works because MoveTowards lands exactly on the target once
			// within one step.
			if(CachedTransform.position.x == destination.x)
			{
				// If is using beta (normal) mechanic
				if(currentMechanic == BETA)
				{
					isWalking = false;
				}

				hasStopped = true;

				if(walkSubItem != null)
				{
					walkSubItem.Pause();
				}
			}
			else
			{
				// Snapping runs before clamping, so a snap to a spot outside the clamps is still
				// pulled back inside.
				CheckToSnap(destination.x);

				// Re-position the destination based on the floor level
				destination.y = CachedTransform.position.y;
				destination.z = CachedTransform.position.z;

				// Flip character when he turns around
				if(CachedTransform.position.x > destination.x && facingRight)
				{
					FlipSprite(true);
					facingRight = false;

					if(eggAddOn != null)
					{
						eggAddOn.FlipEggAddOnSprite(true);
					}
				}
				else if(CachedTransform.position.x < destination.x && !facingRight)
				{
					FlipSprite(false);
					facingRight = true;

					if(eggAddOn != null)
					{
						eggAddOn.FlipEggAddOnSprite(false);
					}
				}

				// Perform a clamp
				ClampPosition();

				// If alpha mechanic, play the walking animation
				if(currentMechanic == ALPHA)
				{
					PlayWalkAnimationAlpha();
				}

				// If it is not in the destination and therefore is walking, set isWalking to true 
				if(CachedTransform.position.x != destination.x)
				{
					isWalking = true;
				}

				// Perform the move
				CachedTransform.position = Vector3.MoveTowards(CachedTransform.position, destination, speed * Time.deltaTime);
			}

			//If beta mechanic, play the walking animation
			if(currentMechanic == BETA)
			{
				PlayWalkAnimationBeta();
			}
		}
		else
		{
			// While movement is blocked the destination tracks the current spot, so re-enabling
			// never resumes an old walk.
			destination = CachedTransform.position;

			if(walkSubItem != null)
			{
				walkSubItem.Pause();
			}
		}
	}

	/// <summary>
	/// Moves to the target location
	/// </summary>
	/// <param name="target">Target.</param>
	public void WalkTo(Vector3 target)
	{ 
		// With a special trigger enabled, taps run a scripted action and never change the
		// destination.
		if(_specialTrigger)
		{
			SpecialTriggerHandler();
		}
		else
		{
			destination = target;
		}
	}
	
	public void MoveTo()
	{
	}
	
	
	public void MoveToFloorLevel(int level, float seconds, LeanTweenType tweenType)
	{
		LeanTween.move(gameObject, 
		               new Vector3(transform.position.x, 
		            			stageData.GetYAxisForFloorLevel(name, stageMaster.GetCurrentScene(), level),
		                   		transform.position.z ), 
		               seconds).setEase(tweenType);
	}
	
	
	/// <summary>
	/// Clamps the character so he doesn't walk outside the combat area.
	/// </summary>
	void ClampPosition()
	{
		// Fetched every moving frame even when custom limits are in use.
		float[] newFloorClamps = stageData.GetFloorClamps(stageMaster.GetCurrentScene(), floorLevel);

		// Set x-axis boundaries
		if(clampType == ClampType.UseFloorClamps)
		{
			destination.x = Mathf.Clamp(destination.x, newFloorClamps[0], newFloorClamps[1]);
			
		}
		else //Custom Limits was used.
		{
			destination.x = Mathf.Clamp(destination.x, overrideClamps[0], overrideClamps[1]);
		}
	}


	/// <summary>
	/// The character will snap to a Snapping Spot if the Snapping Spot is within range.
	/// </summary>
	/// <param name="x">The destination to check.</param>
	void CheckToSnap(float x)
	{
		float spotPosition = 0;
		float snappingModifier = 0;
		float looseness = 0;

		if(snappingSpots != null)
		{
			// Loop through all Snapping Spots
			foreach(GameObject spot in snappingSpots)
			{
				// Check if the Snapping Spot is active!
				if(spot.activeSelf)
				{
					spotPosition = spot.transform.position.x;
					looseness = spot.transform.localScale.x;
					snappingModifier = spot.GetComponent<BoxCollider>().center.x;
					
					// A spot's window is localScale.x wide, centred at spot x + collider centre.x
					// × scale. Example: spot at 5, scale 2, centre 0.5 gives a window of 5 to 7.
					if(x > spotPosition + snappingModifier * looseness - (looseness * 0.5f) &&
						x < spotPosition + snappingModifier * looseness + (looseness * 0.5f))
					{
						// When windows overlap, the last matching spot in the array wins.
						destination.x = spot.transform.position.x;
					}
				}
			}
		}
	}


	/// <summary>
	/// Walking animation handling for Alpha Mechanic.
	/// </summary>
	void PlayWalkAnimationAlpha()
	{
		// Runs only on the first moving frame after a stop; later walk cycles are restarted by
		// StopWalkAnimationAlpha when each clip ends.
		if(hasStopped)
		{
			switch(walkLibrary)
			{
			case NORMAL_LIBRARY:
				anim.Play("Walk");
				AudioController.Play(walkSFX.name, 1f, 0f, 0f);
				break;
			
			case EGGCRACKED_LIBRARY:
				anim.Play("Walk");
				eggAddOn.PlayWalkAnimationAlphaByEggCode();
				AudioController.Play(walkSFX.name, 1f, 0f, 0f);
				break;

			default:
				CustomLogger.Log("Warning: Invalid animation library chosen in Movement.cs");
				break;
			}

			isWalking = true;
			hasStopped = false;
			
			// Play end idle animation
			anim.AnimationCompleted = StopWalkAnimationAlpha;
		}
	} 
	void StopWalkAnimationAlpha(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
	{
		if(hasStopped == false)
		{
			switch(walkLibrary)
			{
			case NORMAL_LIBRARY:
				anim.Play("Walk");
				AudioController.Play(walkSFX.name, 1f, 0f, 0f);
				break;
			
			case EGGCRACKED_LIBRARY:
				anim.Play("Walk");
				eggAddOn.PlayWalkAnimationAlphaByEggCode();
				AudioController.Play(walkSFX.name, 1f, 0f, 0f);
				break;

			default:
				CustomLogger.Log("Warning: Invalid animation library chosen in Movement.cs");
				break;
			}
		}
		else
		{
			switch(walkLibrary)
			{
			case NORMAL_LIBRARY:
				anim.Play("Idle");
				anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
				{
					isWalking = false;
					anim.AnimationCompleted = null;
				};
				break;
			
			case EGGCRACKED_LIBRARY:
				anim.Play("Idle");
				eggAddOn.StopWalkAnimationAlphaByEggCode();
				anim.AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b)
				{
					isWalking = false;
					anim.AnimationCompleted = null;
				};
				break;
			
			default:
				CustomLogger.Log("Warning: Invalid animation library chosen in Movement.cs");
				break;
			}
		}
	}


	/// <summary>
	/// Walking animation handling for Beta Mechanic.
	/// </summary>
	void PlayWalkAnimationBeta()
	{
		// If isWalking
		if(isWalking)
		{
			// Handle Switch cases
			switch(walkLibrary)
		   	{
		   	case NORMAL_LIBRARY:
		   		anim.Play("Walk");

		   		// The walk sound is created once and afterwards only paused and unpaused; a sound
		   		// playing from elsewhere is left alone unless walkSubItem was set through
		   		// ReplaceAudioObject.
		   		if(walkSubItem == null && !AudioController.IsPlaying(walkSFX.name))
		   		{
		   			walkSubItem = AudioController.Play(walkSFX.name, 1f, 0f, 0f);
		   		}
		   		else if(walkSubItem != null)
		   		{
		   			walkSubItem.Unpause();
		   		}
		   		break;
			
			case PUSHEGG_LIBRARY:
				anim.Play("PushEgg");

				if(!AudioController.IsPlaying("S3_ChickyPushEgg"))
				{
					AudioController.Play("S3_ChickyPushEgg");
				}

				eggAddOn.PlayWalkAnimationBetaByEggCode();

				break;

			case BUCKET_LIBRARY:
				// The bucket walk is paused on stop rather than swapped for an idle clip, so it
				// resumes mid-cycle.
				if(anim.Paused)
				{
					anim.Resume();
				}
				else
				{
					anim.Play("BucketWalk");
				}

				if(walkSubItem == null && !AudioController.IsPlaying(walkSFX.name))
				{
					walkSubItem = AudioController.Play(walkSFX.name);
				}
				else if(walkSubItem != null)
				{
					walkSubItem.Unpause();
				}
				break;

			case PLATE_LIBRARY:
				anim.Play("PlateWalk");

				if(walkSubItem == null && !AudioController.IsPlaying(walkSFX.name))
				{
					walkSubItem = AudioController.Play(walkSFX.name);
				}
				else if(walkSubItem != null)
				{
					walkSubItem.Unpause();
				}
				break;
			
			case PLATEWITHMILK_LIBRARY:
				anim.Play("PlateWalkWithMilk");

				if(walkSubItem == null && !AudioController.IsPlaying(walkSFX.name))
				{
					walkSubItem = AudioController.Play(walkSFX.name);
				}
				else if(walkSubItem != null)
				{
					walkSubItem.Unpause();
				}
				break;

		   	default:
				break;
			}
			
		  	anim.AnimationCompleted = null;
		}
		// Else, if the character has just been asked to stop
		else if(hasStopped == true && 
			   (anim.IsPlaying("Walk") ||
		       anim.IsPlaying("PushEgg") ||
		       anim.IsPlaying("BucketWalk")))
		{
			switch(walkLibrary)
		   	{
		   	case NORMAL_LIBRARY:
		   		anim.Play("Idle");
		   		walkSubItem.Pause();
		   		break;
			
			case PUSHEGG_LIBRARY:
				anim.Play("PushEggStop");

				AudioController.Stop("S3_ChickyPushEgg");
				eggAddOn.StopWalkAnimationBetaByEggCode();

				break;

			case BUCKET_LIBRARY:
				anim.Pause();
				walkSubItem.Pause();
				break;
			
			default:
				break;
		   	}

		    // Cleared so the stop clips play only once per stop.
		    hasStopped = false;
		    anim.AnimationCompleted = null;
		}	
	}


	/// <summary>
	/// Flips the sprite.
	/// </summary>
	/// <param name="setToFaceLeft">If set to <c>true</c> sprite faces left.</param>
	public void FlipSprite(bool setToFaceLeft)
	{
		GetComponent<tk2dSprite>().FlipX = setToFaceLeft;
		facingRight = !setToFaceLeft;
	}

	/// <summary>
	/// Stops the character in his tracks.
	/// </summary>
	public	void StopInPlace()
	{
		switch(walkLibrary)
		{
		case NORMAL_LIBRARY:
			anim.Play("Idle");
			
			if(walkSubItem != null)
			{
				walkSubItem.Pause();
			}
			break;
			
		case PUSHEGG_LIBRARY:
			anim.Play("PushEggStop");

			AudioController.Stop("S3_ChickyPushEgg");
			eggAddOn.StopWalkAnimationBetaByEggCode();
			break;

		default:
			CustomLogger.Log("[Movement.cs] Warning: Animation library not handled in StopInPlace().");
			break;
		}

		destination = this.transform.position;
		isWalking = false;
		// Leaves the character able to take new taps right after stopping.
		SetCanMove(true);
	}


	/// <summary>
	/// Stops in place WITHOUT starting the idle stop animations.
	/// </summary>
	/// <param name="playNoAnimations">If set to <c>true</c> play no animations.</param>
	public void StopInPlace(bool playNoAnimations)
	{
		destination = this.transform.position;
		SetCanMove(true);
	}


	/// <summary>
	/// Sets the movement speed.
	/// </summary>
	/// <param name="newSpeed">New speed.</param>
	public void SetSpeed(float newSpeed)
	{
		speed = newSpeed;
		Camera.main.GetComponent<CameraTracker>().SetSpeed(speed);
	}


	/// <summary>
	/// Sets whether the character can move.
	/// </summary>
	/// <param name="toggle">If set to <c>true</c> can move.</param>
	public void SetCanMove(bool toggle)
	{
		canMove = toggle;
	}


	/// <summary>
	/// Sets the floor level.
	/// </summary>
	/// <param name="newFloorLevel">New floor level.</param>
	public void SetFloorLevel(int newFloorLevel)
	{
		floorLevel = newFloorLevel;
	}

	/// <summary>
	/// Sets how the character should clamp during a move.
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetClampType(ClampType type)
	{
		clampType = type;
	}

	/// <summary>
	/// Sets new clamps, regardless which type is being used currently.
	/// </summary>	
	/// <param name="x1">NEW left clamp.</param>	
	/// <param name="x2">NEW right clamp.</param>
	public void SetOverrideFloorClamps(float x1, float x2)
	{
		overrideClamps[0] = x1;
		overrideClamps[1] = x2;
		
		leftBoundary = x1;
		rightBoundary = x2;
	}

	public float GetLeftOverrideClamp()
	{
		return overrideClamps[0];
	}

	public float GetRightOverrideClamp()
	{
		return overrideClamps[1];
	}


	/// <summary>
	/// Checks if the player isWalking
	/// </summary>
	/// <returns><c>true</c>, if walking, <c>false</c> otherwise.</returns>
	public bool IsWalking()
	{
		return isWalking;
	}


	/// <summary>
	/// Gets the facing direction.
	/// </summary>
	/// <returns><c>true</c> if is facing right, <c>false</c> otherwise.</returns>
	public bool IsFacingRight()
	{
		return facingRight;
	}


	/// <summary>
	/// Gets the destination in eObj coordinate
	/// </summary>
	/// <returns>The destination.</returns>
	public float GetDestination()
	{
		return destination.x;
	}


	/// <summary>
	/// Gets the floor level.
	/// </summary>
	/// <returns>The floor level.</returns>
	public int GetFloorLevel()
	{
		return floorLevel;
	}
	
	
	/// <summary>
	/// SFX Library: Sets the animation.
	/// </summary>
	/// <param name="libraryNo">Library no.</param>
	public void SetLibrary(int libraryNo)
	{
		walkLibrary = libraryNo;
	}
	public int GetLibrary()
	{
		return walkLibrary;
	}


	/// <summary>
	/// Mechanic Library: Sets the mechanic for this character.
	/// </summary>
	/// <param name="mechanicCode">Mechanic code.</param>
	public void SetMechanic (int mechanicCode)
	{
		if(mechanicCode == ALPHA)
		{
			currentMechanic = ALPHA;
			AudioController.GetAudioItem(walkSFX.name).Loop = AudioItem.LoopMode.DoNotLoop;
			CustomLogger.Log("Movement mechanic adjusted to: ALPHA");
		}
		else if (mechanicCode == BETA)
		{
			currentMechanic = BETA;
			CustomLogger.Log("Movement mechanic adjusted to: BETA");
		}
	}

	public int GetMechanic()
	{
		return currentMechanic;
	}


	/// <summary>
	/// Codes 1 to 3 pick a scripted action; other codes, including SPECIALTRIGGER_DONOTHING, do
	/// nothing.
	/// </summary>
	private void SpecialTriggerHandler()
	{
		ExternalActionHandler ex = new ExternalActionHandler();

		switch(_specialTriggerCode)
		{
		case 1:
			ex.AnimationCreamyNeedWorm();
			break;

		case 2:
			ex.AnimationCreamNeedsEnergy();
			break;

		case 3:
			ex.AnimationHangingChickyStruggles();
			break;

		default:
			break;
		}
	}
	public void SetSpecialTrigger(int code)
	{
		_specialTriggerCode = code;
	}
	public void EnableSpecialTrigger()
	{
		_specialTrigger = true;
	}
	public void EnableSpecialTrigger(int code)
	{
		_specialTrigger = true;
		_specialTriggerCode = code;
	}
	public void DisableSpecialTrigger()
	{
		_specialTrigger= false;
	}
	public void ResetSpecialTrigger()
	{
		DisableSpecialTrigger();
		SetSpecialTrigger(SPECIALTRIGGER_DONOTHING);
	}

	/// <summary>
	/// Lets another object hand over the walk sound so later pauses and unpauses act on it.
	/// </summary>
	public void ReplaceAudioObject(AudioObject newAudioObject)
	{
		this.walkSubItem = newAudioObject;
	}

	void OnDestroy()
	{
		storyBubble = null;

		stageMaster = null;
		anim = null;
		eggAddOn = null;
		walkSFX = null;
		walkSubItem = null;
	}
}
