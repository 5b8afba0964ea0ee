using UnityEngine;

/// <summary>
/// Sits on the object tagged "Persistent", which Scene1 keeps across loads: what the player did in
/// the hen house, so that Scene3 (the hen house again) shows it the same way.
/// </summary>
public class PersistentScript : MonoBehaviour {

	// How far the top hay was knocked down: 1 after one knock, 2 after two.
	public int TimesHayKnocked;
	// Whether the right pile of ground hay was searched.
	public bool RightHayChecked;
	public bool SwitchIsOn;
	public bool _lightbulbIsFused;
}
