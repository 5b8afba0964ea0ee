/*
 * A collectable feather. Tapping it disables its collider, adds one to the Feathers count stored
 * in PlayerPrefs, and raises the static CollectFeather event so every live feather refreshes its
 * collection copy. It then plays its animation and destroys itself when the clip ends. From the
 * 40th stored feather onward, each collection requests the achievement.
 */
using UnityEngine;

public class FeatherCollection : MonoBehaviour {
	public const string FEATHER = "Feathers";
	public const int FEATHER_ACHIEVEMENT_REQUIRED_COUNT = 40;
	
	public delegate void OnFeatherCollected();
	public static event OnFeatherCollected CollectFeather;
	
	public int collection;
	
	private void Start () {
		UpdateFeatherCount();
		// Removing the handler before adding it keeps it from being subscribed twice.
		CollectFeather -= UpdateFeatherCount;
		CollectFeather += UpdateFeatherCount;
	}
	
	private void OnDestroy () {
		CollectFeather -= UpdateFeatherCount;
	}
	
	private void UpdateFeatherCount () {
		collection = PlayerPrefs.GetInt(FEATHER, 0);
	}
	
	private void OnMouseUp () {
		RaycastHit2D raycast = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		
		// A hit on another collider aborts, but a raycast that hits nothing still collects.
		if (raycast.collider != null && raycast.transform.gameObject != this.gameObject) {
			return;
		}
		
		// The collider is disabled first, so a second tap during the animation can't count twice.
		DisableCollider();		
		AddToFeatherCount();
		PlayFeatherAnimation();
		
		AudioController.Play("S_Feather");
	}
	
	private void PlayFeatherAnimation () {
		tk2dSpriteAnimator anim = GetComponent<tk2dSpriteAnimator>();
		anim.Play();
		anim.AnimationCompleted = delegate (tk2dSpriteAnimator a, tk2dSpriteAnimationClip b) {
			anim.AnimationCompleted = null;
			CollectFeather -= UpdateFeatherCount;
			Destroy(gameObject);
		};
	}
	
	private void AddToFeatherCount () {
		int currentFeatherCount = PlayerPrefs.GetInt(FEATHER, 0);
		PlayerPrefs.SetInt(FEATHER, currentFeatherCount + 1);
		CollectFeather();
		
		// The count with this feather is compared, so the award comes from the 40th feather
		// onward, e.g. 39 before gives 40 now.
		if (currentFeatherCount + 1 >= FEATHER_ACHIEVEMENT_REQUIRED_COUNT) {
			FindObjectOfType<Settings>().RewardAchievement("ACH0_04");
		}
	}
	
	private void DisableCollider () {
		GetComponent<BoxCollider2D>().enabled = false;
	}
}
