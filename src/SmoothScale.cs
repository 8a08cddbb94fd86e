using UnityEngine;

/// <summary>
/// Eases the object's scale toward newScale every frame. Snap jumps to a scale at once, from
/// which the scale eases back to newScale, which makes a punch.
/// </summary>
public class SmoothScale : MonoBehaviour
{
    // Fraction of the remaining gap closed per frame at 60 fps.
    private const float EASE = 0.2f;
    // Closer than this (squared) the scale lands exactly, so a shrink really reaches zero and
    // UIThing can tell it has finished hiding.
    private const float LAND = 1e-6f;

    public Vector3 newScale;

    public void Awake()
    {
        // Starts at rest, so nothing eases until someone sets newScale.
        newScale = transform.localScale;
    }

    public void Update()
    {
        // Frame-rate independent: the same share of the gap per second at any frame rate.
        float t = 1f - Mathf.Pow(1f - EASE, Time.deltaTime * 60f);
        Vector3 scale = transform.localScale + (newScale - transform.localScale) * t;
        Vector3 gap = newScale - scale;
        if (gap.x * gap.x + gap.y * gap.y + gap.z * gap.z < LAND)
        {
            scale = newScale;
        }
        transform.localScale = scale;
    }

    public void Snap(Vector3 scale)
    {
        transform.localScale = scale;
    }
}
