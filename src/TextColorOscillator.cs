using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes a Text's colour swing between its own colour and secondaryColor while oscillate is set
/// (the acting unit's name tag), and holds its own colour otherwise.
/// </summary>
[RequireComponent(typeof(Text))]
public class TextColorOscillator : MonoBehaviour
{
    public Color secondaryColor = Color.white;
    /// <summary>Seconds for one swing there and back.</summary>
    public float period = 1f;

    public bool oscillate;

    private Text text;
    private Color startColor;

    public void Start()
    {
        text = GetComponent<Text>();
        // Captured in Start, so a colour set before Start becomes the base colour.
        startColor = text.color;
    }

    public void Update()
    {
        if (oscillate)
        {
            // 0 at the own colour, 1 at secondaryColor, easing in and out at both ends.
            float t = 0.5f - 0.5f * Mathf.Cos(Time.time * 2f * Mathf.PI / period);
            text.color = Color.Lerp(startColor, secondaryColor, t);
        }
        else
        {
            text.color = startColor;
        }
    }
}
