/*
 * In armies mode, moves the shown army index forward, clamped to the last army, and redraws the
 * grid.
 */
using UnityEngine;

public class InnPanelNextButton : MonoBehaviour {

	void OnClick() {
		if (WorldGUI.armiesRoster.currentMode == 0) {
			WorldGUI.armiesRoster.armyShowIndex = Mathf.Clamp(WorldGUI.armiesRoster.armyShowIndex + 1, 0, WorldGUI.armiesRoster.armies.Count - 1);
			WorldGUI.armiesRoster.FillArmiesGrid(WorldGUI.armiesRoster.armyShowIndex);
		}
	}
}
