/*
 * Checkbox bound to TutorialManager._tutorialEnabled: Awake shows the stored value, and OnActivate
 * writes the checkbox state back.
 */
using UnityEngine;

public class OptionsGUIShowTutorialCheckbox : MonoBehaviour
{
	public OptionsGUIShowTutorialCheckbox()
	{
	}

	private void Awake()
	{
		UICheckbox component = this.GetComponent<UICheckbox>();
		component.isChecked = TutorialManager._tutorialEnabled;
	}

	private void OnActivate()
	{
		bool isChecked = this.GetComponent<UICheckbox>().isChecked;
		TutorialManager._tutorialEnabled = isChecked;
	}
}
