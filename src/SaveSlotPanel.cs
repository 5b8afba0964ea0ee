/// <summary>
/// Declares an empty subclass of CachedObject with no members of its own.
/// </summary>
public class SaveSlotPanel : CachedObject
{
}
