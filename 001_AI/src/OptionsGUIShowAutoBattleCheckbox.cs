/*
 * Checkbox bound to Settings.showAutoBattleQuestion: Awake shows the stored value, and each click
 * writes the checkbox state back.
 */
using UnityEngine;

public class OptionsGUIShowAutoBattleCheckbox : MonoBehaviour
{
	public OptionsGUIShowAutoBattleCheckbox()
	{
	}

	private void Awake()
	{
		UICheckbox component = this.GetComponent<UICheckbox>();
		component.isChecked = Settings.showAutoBattleQuestion;
	}

	private void OnClick()
	{
		bool isChecked = this.GetComponent<UICheckbox>().isChecked;
		Settings.showAutoBattleQuestion = isChecked;
	}
}
