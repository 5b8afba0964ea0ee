using UnityEngine;

/// <summary>
/// A manager that the game places once, on the Settings object.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	protected virtual void OnDestroy() {
	}
}
