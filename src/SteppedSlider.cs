using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A slider whose track runs from min to max in whole steps while its value
/// reads in units of step, with a readout that follows every change.
/// </summary>
public class SteppedSlider : MonoBehaviour
{
    public Slider slider;
    public Text readout;
    public float step = 1f;
    public Func<float, string> format;

    /// <summary>
    /// The event must already be in its final form, because this adds a listener to it. The first
    /// ShowValue covers the case where setting Value doesn't change the slider and so raises no
    /// event.
    /// </summary>
    public static SteppedSlider On(GameObject row, Slider slider, Text readout,
        float min, float max, float step, Func<float, string> format)
    {
        var stepped = row.AddComponent<SteppedSlider>();
        stepped.slider = slider;
        stepped.readout = readout;
        stepped.step = step;
        stepped.format = format;
        slider.wholeNumbers = true;
        // With step 0.5, a range of 0 to 2 gives a track of 0 to 4, and track position 3 reads as
        // 1.5.
        slider.minValue = Mathf.Round(min / step);
        slider.maxValue = Mathf.Round(max / step);
        slider.onValueChanged.AddListener(v => stepped.ShowValue());
        stepped.ShowValue();
        return stepped;
    }

    /// <summary>The value: the track position times step.</summary>
    public float Value
    {
        get { return slider.value * step; }
        // Rounds to the nearest step: with step 0.5, 1.2 becomes 2 on the track and reads as 1.0.
        set { slider.value = Mathf.Round(value / step); }
    }

    public bool interactable
    {
        get { return slider.interactable; }
        set { slider.interactable = value; }
    }

    private void ShowValue()
    {
        if (readout != null) readout.text = format == null ? Value + "" : format(Value);
    }
}
