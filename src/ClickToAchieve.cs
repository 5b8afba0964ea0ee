using UnityEngine;

/// <summary>
/// This script reports clicks on this object to the scene so it can update its achievement criteria.
/// </summary>
public class ClickToAchieve : MonoBehaviour {

    private InteractionBase scene;

    void Start()
    {
        // Assumes an InteractionBase exists in the scene.
        scene = FindObjectOfType<InteractionBase>();
    }

    void OnMouseUp()
    {
        // A zero-direction ray tests only the point under the pointer, so the report happens only
        // when this object's 2D collider is the hit at release.
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        if (hit.collider == null || hit.transform != this.transform) return;

        scene.UpdateAchievementCriteria(this.gameObject);
    }
}
