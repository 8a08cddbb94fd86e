using UnityEngine;

/// <summary>How highlighted tiles look while they flash (TileHighlights.ShowFlash).</summary>
public class TileLook
{
    /// <summary>The look in use.</summary>
    public static TileLook Current = new TileLook();

    /// <summary>The pads' opacity at the height of a flash, 1 being their resting opacity.</summary>
    public float flashOffOpacity = 0.4f;
    /// <summary>How far the flash colour is mixed in at the height of a flash.</summary>
    public float flashColorAmount = 0.35f;
    public Color flashColor = Color.white;
    /// <summary>Seconds from one height of the flash to the next.</summary>
    public float flashPeriod = 1.2f;

    /// <summary>
    /// Flash strength (0 to 1) the given seconds after the tiles appeared: 0 at first, 1 half a
    /// period later, and back, smoothly, so the pads breathe rather than blink.
    /// </summary>
    public float Flash(float seconds)
    {
        return 0.5f - 0.5f * Mathf.Cos(seconds / flashPeriod * 2f * Mathf.PI);
    }
}
