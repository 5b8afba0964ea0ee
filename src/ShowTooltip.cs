using UnityEngine;

/// <summary>
/// Marks an information ("i") button of the menu. Swipes that start or end on it are left to the
/// button instead of paging the chapters.
/// </summary>
public class ShowTooltip : MonoBehaviour {
}
