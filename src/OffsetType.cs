/// <summary>
/// How UIAligner's offsets are given. The code names no kind: UIAligner always takes them as a
/// percentage of the visible area.
/// </summary>
public enum OffsetType {
}
