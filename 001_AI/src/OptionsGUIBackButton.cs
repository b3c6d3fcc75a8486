/*
 * Back button that hides the options panel and shows the main panel.
 */
using UnityEngine;

public class OptionsGUIBackButton : MainGUITopMenuButton
{
	public OptionsGUIBackButton()
	{
	}

	private void OnClick()
	{
		MainGUI.me.optionsGUIPanel.Hide(false);
		MainGUI.me.mainPanel.Show();
	}
}
