/*
 * In army mode, moves the roster's army page index one forward, clamped to the last army, and
 * refills the army grid.
 */
using UnityEngine;

public class ArmiesRosterNextButton: MonoBehaviour
{
	void OnClick() {
		if (WorldGUI.armiesRoster.currentMode == 0) {
			WorldGUI.armiesRoster.armyShowIndex = Mathf.Clamp(WorldGUI.armiesRoster.armyShowIndex + 1, 0, WorldGUI.armiesRoster.armies.Count - 1);
			WorldGUI.armiesRoster.FillArmiesGrid(WorldGUI.armiesRoster.armyShowIndex);
		}
	}
}
