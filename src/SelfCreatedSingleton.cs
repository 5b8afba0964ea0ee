using UnityEngine;

/// <summary>
/// A component of which the game keeps one. Instance finds the one already in the scene (the managers
/// on the Settings object) and creates its own object only when there is none.
/// </summary>
public class SelfCreatedSingleton<T> : MonoBehaviour where T : MonoBehaviour {

	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T>();
			}
			if (instance == null) {
				instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return instance;
		}
	}

	protected virtual void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}
}
