/*
 * On close, hides the save and load panels and deactivates itself before running the base close.
 */
using UnityEngine;

public class MenuPanel : GenericGUIWindow {

	public SaveGamePanel savePanel;
	public LoadGamePanel loadPanel;

	public override void CloseWindow() {
		savePanel.Hide();
		loadPanel.Hide();
		gameObject.SetActive(false);
		base.CloseWindow();
	}
	
}
