/*
 * Copies the Slider child's raw value into SliderText every frame. OptionsMenu destroys this
 * component on its cloned slider rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderPanelTenths : MonoBehaviour
{
    Text text;
    Slider slider;
    void Start()
    {
        text = transform.Find("SliderText").GetComponent<Text>();
        slider = transform.Find("Slider").GetComponent<Slider>();
    }

    void Update()
    {
        text.text = slider.value + "";
    }
}
