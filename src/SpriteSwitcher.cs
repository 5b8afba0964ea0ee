/*
 * Switches the attached object between an egg form and a chick form. Each switch loads a tk2d
 * sprite collection and animation library from Resources, stops the animator and sets the idle
 * sprite. It then gives Movement the speed and mechanic number that match that form.
 */
using UnityEngine;

public class SpriteSwitcher : MonoBehaviour {
	/// <summary>
	/// Mechanic numbers for Movement.SetMechanic: ALPHA for the egg form, BETA for the chick form.
	/// </summary>
	private const int ALPHA = 1;
	private const int BETA = 2;

	/// <summary>
	/// The names and paths must match assets; for a missing path Resources.Load returns null, which
	/// is then assigned.
	/// </summary>
	private string eggSpriteName = "butter_egg_idle_0";
	private string eggSpritePath = "SpriteCollections/Egg/EggBasic/Egg_Basic Data/Egg_Basic";
	private string eggAnimationPath = "Animations/EggAnimations";
	
	private string chickySpriteName = "Butter_idle (20f)_0";
	private string chickySpritePath = "SpriteCollections/Chicky/ChickyBasic/ChickyBasic Data/ChickyBasic";
	private string chickyAnimationPath = "Animations/ChickyAnimations";

	// Use this for initialization
	private void Start () 
	{
	
	}

	public void UpdateSprite(int currentScene)
	{
	}

	public void SetAsChicky()
	{
		GetComponent<tk2dSprite>().Collection = Resources.Load(chickySpritePath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		GetComponent<tk2dSpriteAnimator>().Library = Resources.Load(chickyAnimationPath, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
		// The animator is stopped so that the idle sprite set next shows, rather than a clip from
		// the previous library.
		GetComponent<tk2dSpriteAnimator>().Stop();
		GetComponent<tk2dSprite>().SetSprite(chickySpriteName);
		MoveSpeedData speed = new MoveSpeedData();
		GetComponent<Movement>().SetSpeed(speed.GetNormalMoveSpeed());
		GetComponent<Movement>().SetMechanic(BETA);
	}

	public void SetAsEgg()
	{
		GetComponent<tk2dSprite>().Collection = Resources.Load(eggSpritePath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		GetComponent<tk2dSpriteAnimator>().Library = Resources.Load(eggAnimationPath, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
		GetComponent<tk2dSpriteAnimator>().Stop();
		GetComponent<tk2dSprite>().SetSprite(eggSpriteName);
		MoveSpeedData speed = new MoveSpeedData();
		GetComponent<Movement>().SetSpeed(speed.GetEggMoveSpeed());
		GetComponent<Movement>().SetMechanic(ALPHA);
	}
}
