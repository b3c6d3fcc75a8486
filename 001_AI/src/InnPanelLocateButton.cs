/*
 * Centers the map on the current unit's army tile and closes the roster.
 */
using UnityEngine;

public class InnPanelLocateButton : MonoBehaviour {

	void OnClick() {
		if (WorldGUI.armiesRoster.currentUnit != null) {
			WorldGlobal.mapControl.CenterAt(WorldGUI.armiesRoster.currentUnit.army.Tile, false);
			WorldGUI.armiesRoster.CloseWindow();
		}
	}
}
