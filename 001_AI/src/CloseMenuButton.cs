/*
 * On click, closes the menu panel through its GenericGUIWindow component's CloseWindow.
 */
using UnityEngine;

public class CloseMenuButton : MonoBehaviour {

	void OnClick() {
		WorldGlobal.gui.menuPanel.GetComponent<GenericGUIWindow>().CloseWindow();
	}

}
