// Stand-in for CUIColorPicker, a third-party colour-picker script: only the colour it holds,
// no picker UI.
using UnityEngine;

public class CUIColorPicker : MonoBehaviour
{
    /// <summary>The colour picked.</summary>
    public Color Color { get; set; } = Color.white;
}
