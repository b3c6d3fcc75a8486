/*
 * Checkbox bound to Settings.showTooltips: Awake shows the stored value, and each click writes the
 * checkbox state back.
 */
using UnityEngine;

public class OptionsGUIShowTooltipsButton : MonoBehaviour
{
	public OptionsGUIShowTooltipsButton()
	{
	}

	private void Awake()
	{
		UICheckbox component = this.GetComponent<UICheckbox>();
		component.isChecked = Settings.showTooltips;
	}

	private void OnClick()
	{
		bool isChecked = this.GetComponent<UICheckbox>().isChecked;
		Settings.showTooltips = isChecked;
	}
}
