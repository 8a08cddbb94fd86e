/*
 * While oscillate is set, eases the Graphic's color toward secondaryColor or toward its starting
 * color, swapping the target every maxOscillateTime frames. When oscillate is cleared, the color
 * snaps back to the start color.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Graphic))]
public class ColorOscillator : MonoBehaviour
{
    private Color startColor;
    private Graphic oscillatingObj;

    public Color secondaryColor;
    public int maxOscillateTime;
    public float lerpIntensity;

    public bool oscillate;
    private bool oscillateSwitch;

    private int oscillateTime;

    public void Start()
    {
        oscillatingObj = GetComponent<Graphic>();
        startColor = oscillatingObj.color;
    }

    public void Update()
    {
        if(oscillate)
        {
            oscillateTime++;
            // The count is in frames, so the period depends on frame rate: with maxOscillateTime
            // 30, the target swaps every 30 frames.
            if(oscillateTime >= maxOscillateTime)
            {
                oscillateTime = 0;
                oscillateSwitch = !oscillateSwitch;
            }
            if (oscillateSwitch)
            {
                oscillatingObj.color = Color.Lerp(oscillatingObj.color, secondaryColor, lerpIntensity);
            }
            else
            {
                oscillatingObj.color = Color.Lerp(oscillatingObj.color, startColor, lerpIntensity);
            }
        }
        else
        {
            oscillatingObj.color = startColor;
        }
    }
}
