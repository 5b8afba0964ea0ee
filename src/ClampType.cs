/// <summary>
/// Which limits Movement clamps a walk to: the floor's (StageData) or the character's own override.
/// </summary>
public enum ClampType {
	UseFloorClamps,
	Override,
	// Scene8 goes back to the floor clamps under this name.
	Default = UseFloorClamps
}
