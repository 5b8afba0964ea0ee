/*
 * Makes a tappable bird. A tap plays its sprite animation, sends its tone number to the scene's
 * SingingBird and plays the matching sound, all chosen by the object's name: Do, Re or Mi.
 */
using UnityEngine;

public class IndividualSingingBird : MonoBehaviour {
	
	public const int TONE_DO = 1;
	public const int TONE_RE = 2;
	public const int TONE_MI = 3;
	
	private tk2dSpriteAnimator animator;
	private SingingBird melodyScript;
	
	// Use this for initialization
	void Start () 
	{
		animator = GetComponent<tk2dSpriteAnimator>();
		melodyScript = FindObjectOfType<SingingBird>();
	}
	
	void OnMouseDown()
	{
		animator.Play();
		melodyScript.Sing(GetBirdTune());
		
		if (name.Equals("Do"))
			AudioController.Play("S5_Do");
		else if (name.Equals("Re"))
			AudioController.Play("S5_Re");
		else if (name.Equals("Mi"))
			AudioController.Play("S5_Mi");
	}
	
	private int GetBirdTune()
	{
		// An object with any other name gets tone 0 and plays no sound.
		if (name.Equals("Do"))
			return IndividualSingingBird.TONE_DO;
		else if (name.Equals("Re"))
			return IndividualSingingBird.TONE_RE;
		else if (name.Equals("Mi"))
			return IndividualSingingBird.TONE_MI;
		else
			return 0;
	}
}
