/*
 * Checkbox bound to Settings.showResourceTooltips: Awake shows the stored value, and each click
 * writes the checkbox state back.
 */
using UnityEngine;

public class OptionsGUIShowResTooltipsButton : MonoBehaviour
{
	public OptionsGUIShowResTooltipsButton()
	{
	}

	private void Awake()
	{
		UICheckbox component = this.GetComponent<UICheckbox>();
		component.isChecked = Settings.showResourceTooltips;
	}

	private void OnClick()
	{
		bool isChecked = this.GetComponent<UICheckbox>().isChecked;
		Settings.showResourceTooltips = isChecked;
	}
}
