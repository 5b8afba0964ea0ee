/*
 * Adds a tutorial glow to one puzzle piece. SetGlowObject spawns the glow as a child of the piece,
 * and Puzzle1 toggles it through SetGlowVisible. A click hides it when the 2D raycast confirms the
 * click hit this object.
 */
using UnityEngine;

public class P1TutorialItem : MonoBehaviour
{
    private GameObject _glow;


    void Start()
    {
    }

    void OnMouseDown()
    {
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        if (hit.collider != null && hit.transform.gameObject == gameObject && _glow != null)
        {
            _glow.SetActive(false);
        }
    }

    /// <summary>
    /// Must run before SetGlowVisible, which uses _glow.
    /// </summary>
    public void SetGlowObject(Object glow)
    {
        _glow = Instantiate(glow, new Vector3(transform.position.x, transform.position.y, transform.position.z + 1), Quaternion.identity) as GameObject;
        _glow.transform.parent = transform;
        _glow.transform.localPosition = new Vector3(150, -184, _glow.transform.localPosition.z);
        _glow.AddComponent<GlowLoop>();
    }

    public void SetGlowVisible(bool visible)
    {
        _glow.SetActive(visible);
    }
}
