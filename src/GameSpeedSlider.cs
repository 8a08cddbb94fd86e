/*
 * Shows a turn length in milliseconds beside a slider, recomputed every frame from the shared
 * minimum turn length and the current slider value.
 */
using UnityEngine;
using UnityEngine.UI;
using Salt;

public class GameSpeedSlider : MonoBehaviour {

	private UnityEngine.UI.Text text;
	private UnityEngine.UI.Slider slider;
	void Start()
	{
		text = transform.Find("SliderText").GetComponent<UnityEngine.UI.Text>();
		slider = transform.Find("Slider").GetComponent<UnityEngine.UI.Slider>();
		
	}
	
	void Update()
	{
		var internalSettings = MasterSettings.instance.internalSettings;
		// Higher slider values give shorter times; with minimumTurnLength 100 and slider 2 the
		// text is 100 * 5 / 2 = 250 ms, cast to int.
		text.text = ((int)(internalSettings.minimumTurnLength * 5 / slider.value)).ToString()+" ms";
	}


}
