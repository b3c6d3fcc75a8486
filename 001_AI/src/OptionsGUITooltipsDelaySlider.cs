/*
 * Slider that edits Settings.tooltipsDelay in seconds and shows the value in valueLavel.
 */
using UnityEngine;

public class OptionsGUITooltipsDelaySlider : MonoBehaviour
{
	public UICheckbox tooltipsCheckbox;

	public UILabel valueLavel;

	public OptionsGUITooltipsDelaySlider()
	{
	}

	private void Start()
	{
		this.GetComponent<UISlider>().onValueChange += new UISlider.OnValueChange(this.OnSliderChange);
		UISlider component = this.GetComponent<UISlider>();
		// GetNormalizedValue turns the stored delay into the slider's normalized range before it
		// is shown.
		float normalizedValue = this.GetComponent<UISlider>().GetNormalizedValue(Settings.tooltipsDelay);
		component.sliderValue = normalizedValue;
	}

	private void OnSliderChange(float v)
	{
		// The argument is ignored and ModifiedValue supplies the delay; the label uses two
		// decimals, so 0.5 shows as "0.50 s.".
		UISlider component = this.GetComponent<UISlider>();
		Settings.tooltipsDelay = component.ModifiedValue;
		this.valueLavel.text = Settings.tooltipsDelay.ToString("F2") + " s.";
	}
}
