/*
 * Centers the world map on the current unit's army tile, then closes the roster.
 */
using UnityEngine;

public class ArmiesRosterLocateButton: MonoBehaviour
{
	void OnClick() {
		if (WorldGUI.armiesRoster.currentUnit != null) {
			WorldGlobal.mapControl.CenterAt(WorldGUI.armiesRoster.currentUnit.army.Tile, false);
			WorldGUI.armiesRoster.CloseWindow();
		}
	}
}
