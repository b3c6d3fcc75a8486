/*
 * Toggles the armies panel, calling armiesRoster.Show(0) when the panel was closed.
 */
using UnityEngine;

public class WorldGUIArmiesButton : MainGUIGenericButton {
	public override void OnClick(){
		if(CheckWindows(WorldGlobal.gui.armiesPanel.gameObject.GetComponent<GenericGUIWindow>())){
			WorldGUI.armiesRoster.Show(0);
		}
	}
}
