using UnityEngine;

/// <summary>
/// Base of the scripts that read their own transform every frame: the transform and game object are
/// looked up once and kept. Subclasses declare their own Awake, so the lookup happens on first use.
/// </summary>
public class CachedObject : MonoBehaviour {

	private Transform cachedTransform;
	private GameObject cachedGameObject;

	protected Transform CachedTransform {
		get {
			if (cachedTransform == null) {
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	protected GameObject CachedGameObject {
		get {
			if (cachedGameObject == null) {
				cachedGameObject = gameObject;
			}
			return cachedGameObject;
		}
	}
}
