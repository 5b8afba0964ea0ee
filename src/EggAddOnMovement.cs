/*
 * Shows, hides and animates a separate egg sprite object that goes along with a character.
 * SetEggLibraryByCode picks that object's sprite and visibility from an integer code and stores
 * the code. The play and stop methods then pick clips from the stored code: the beta pair handles
 * codes 1 to 3, the alpha pair only code 0, and any other code does nothing. Start must run first,
 * because every method uses the sprite and animator it caches from eggAddOn.
 */
using UnityEngine;

public class EggAddOnMovement : MonoBehaviour
{
	public GameObject eggAddOn;
	tk2dSprite eggAddOnSprite;
	tk2dSpriteAnimator eggAddOnAnim;
	/// <summary>
	/// Starts at 1, so the beta walk and stop methods already play clips before SetEggLibraryByCode
	/// is first called.
	/// </summary>
	int currentEggCode = 1;
	
	// Use this for initialization
	void Start ()
	{
		eggAddOnSprite = eggAddOn.GetComponent<tk2dSprite>();
		eggAddOnAnim = eggAddOn.GetComponent<tk2dSpriteAnimator>();
	}
	
	public void SetEggLibraryByCode(int code)
	{
		if(eggAddOn != null)
		{
			eggAddOn.renderer.enabled = false;
		}

		// Codes 0 to 3 set a sprite and show the object, while 9 and any other code leave it
		// hidden. For example, code 5 hides it and is still stored, so every later play or stop
		// call falls to default.
		switch(code)
		{
        case 0:
			eggAddOnSprite.SetSprite("butter_eggCrack_walk (15f)_12");
			eggAddOn.renderer.enabled = true;
			break;

		case 1:
			eggAddOnSprite.SetSprite("EggMakeUp_black_StopPushingEgg_6");
			eggAddOn.renderer.enabled = true;
			break;
		
		case 2:
			eggAddOnSprite.SetSprite("EggMakeUp_blue_StopPushingEgg_6");
			eggAddOn.renderer.enabled = true;
			break;

		case 3:
			eggAddOnSprite.SetSprite("EggMakeUp_pink_StopPushingEgg_6");
			eggAddOn.renderer.enabled = true;
			break;

		case 9:
			eggAddOn.renderer.enabled = false;
			break;

		default:
			eggAddOn.renderer.enabled = false;
			break;
		}

		// Stored after the switch, so the play and stop methods below use the new code from their
		// next call on.
		currentEggCode = code;
	}

	public void PlayWalkAnimationBetaByEggCode()
	{
		if(eggAddOnAnim != null)
		{
			switch(currentEggCode)
			{
			case 1:
				eggAddOnAnim.Play("EggAddOnBlack_Walk");
				break;
			
			case 2:
				eggAddOnAnim.Play("EggAddOnBlue_Walk");
				break;

			case 3:
				eggAddOnAnim.Play("EggAddOnPink_Walk");
				break;

			default:
				break;
			}
		}
	}

	public void StopWalkAnimationBetaByEggCode()
	{
		if(eggAddOnAnim != null)
		{
			switch(currentEggCode)
			{
			case 1:
				eggAddOnAnim.Play("EggAddOnBlack_Stop");
				break;
			
			case 2:
				eggAddOnAnim.Play("EggAddOnBlue_Stop");
				break;

			case 3:
				eggAddOnAnim.Play("EggAddOnPink_Stop");
				break;

			default:
				break;
			}
		}
	}

	public void PlayWalkAnimationAlphaByEggCode()
	{
		if(eggAddOnAnim != null)
		{
			switch(currentEggCode)
			{
			case 0:
                // Stopping first makes the clip start again from its first frame, even when it is
                // the clip already playing.
                eggAddOnAnim.Stop();
                eggAddOnAnim.Play("EggCrack_Walk");
				break;

			default:
				break;
			}
		}
	}
	
	public void StopWalkAnimationAlphaByEggCode()
	{
		if(eggAddOnAnim != null)
		{
			switch(currentEggCode)
			{
			case 0:
                eggAddOnAnim.Stop();
                eggAddOnAnim.Play("EggCrack_Idle");
				break;
			
			default:
				break;
			}
		}
	}

	public void FlipEggAddOnSprite(bool setToFaceLeft)
	{
		// Movement calls this together with its own FlipSprite, so the egg faces the same way as
		// the character.
		eggAddOnSprite.FlipX = setToFaceLeft;
	}

	public void PlayEggAddOnClip(string clip)
	{
		// Plays any clip by name, without the code checks the methods above apply.
		eggAddOnAnim.Play(clip);
	}

	void OnDestroy()
	{
		eggAddOn = null;
		eggAddOnAnim = null;
		eggAddOnSprite = null;
	}
}
