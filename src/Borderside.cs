/// <summary>
/// Which of CameraTracker's two borders a CameraBorders object moves.
/// </summary>
public enum Borderside {
	Left,
	Right
}
