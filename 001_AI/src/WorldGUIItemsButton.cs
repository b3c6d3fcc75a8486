/*
 * Toggles the items window, activating its GameObject before calling Show when the window was
 * closed.
 */
using UnityEngine;

public class WorldGUIItemsButton : MainGUIGenericButton {

	public override void OnClick()
	{
		if(CheckWindows(WorldGUI.items))
		{
			WorldGUI.items.gameObject.SetActive(true);
			WorldGUI.items.Show();
		}
	}
}
