/// <summary>
/// What ReactivateAfterXSeconds switches off on a tap and back on after its delay.
/// </summary>
public enum ActivationTarget {
	GAMEOBJECT,
	BOXCOLLIDER2D,
	POLYGONCOLLIDER2D
}
