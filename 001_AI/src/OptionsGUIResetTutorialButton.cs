/*
 * Button that turns tutorials back on through TutorialManager.SetTutorials, enabled only while
 * resetCheck is ticked.
 */
using UnityEngine;

public class OptionsGUIResetTutorialButton : MonoBehaviour
{
	public UICheckbox resetCheck;

	public OptionsGUIResetTutorialButton()
	{
	}

	private void Update()
	{
		// Polled every frame, so the button follows the checkbox at once.
		this.GetComponent<UIButton>().isEnabledImmidiate = this.resetCheck.isChecked;
	}

	private void OnClick()
	{
		TutorialManager.SetTutorials(true);
	}
}
