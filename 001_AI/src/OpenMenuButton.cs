/*
 * Clicking activates the menu panel and adds its window to the active window list only when
 * CheckWindows passes; tutorial handling triggers the same click.
 */
using UnityEngine;

public class OpenMenuButton : MainGUIGenericButton {

	void OnClick() {
		WorldGlobal.gui.menuPanel.gameObject.SetActive(true);
		if(this.CheckWindows(WorldGlobal.gui.menuPanel.gameObject.GetComponent<GenericGUIWindow>()))
		{	
			WorldGlobal.gui.activeGUIWindow.Add(WorldGlobal.gui.menuPanel.gameObject.GetComponent<GenericGUIWindow>());
		}
	}

	private void OnTutorialHandling(UICamera camera) {
		OnClick();
	}
}
