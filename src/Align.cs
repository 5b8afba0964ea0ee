/// <summary>
/// The corner, or the middle, of the main camera's view that UIAligner pins its object to.
/// </summary>
public enum Align {
	TopLeft,
	TopRight,
	Middle,
	BottomLeft,
	BottomRight
}
