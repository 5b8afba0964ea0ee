/// <summary>
/// The texture filter RuntimeFilterChanger applies to every sprite collection.
/// </summary>
public enum FilterType {
	Point,
	Bilinear
}
