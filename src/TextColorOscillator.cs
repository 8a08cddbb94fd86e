using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The name tag's oscillator (AboveBattleUnit swings the acting unit's name): a ColorOscillator
/// on a Text.
/// </summary>
[RequireComponent(typeof(Text))]
public class TextColorOscillator : ColorOscillator
{
    private void Awake()
    {
        // The swing the name tag's prefab sets: towards white, flipping every half second at 60 fps.
        secondaryColor = Color.white;
        maxOscillateTime = 30;
        lerpIntensity = 0.1f;
    }
}
