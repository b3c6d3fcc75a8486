/*
 * Dismisses the roster's current unit through WorldArmyManager, then clears the unit selection and
 * redraws the roster and the unit switcher.
 */
using UnityEngine;

public class ArmiesRosterDismissButton: MonoBehaviour
{
	void OnClick() {
		if (WorldGUI.armiesRoster.currentUnit != null) {
			WorldArmyManager.Me.RemoveUnit(WorldGUI.armiesRoster.currentUnit,UnitRemoveCause.DISSMISS);
			// An army left with no units drops the current army. Otherwise, if it is the army
			// selected on the map, its info panel is hidden and shown again.
			if (WorldGUI.armiesRoster.currentUnit.army.units.Count == 0) {
				WorldGUI.armiesRoster.currentArmy = null;
			}else if (WorldGUI.armiesRoster.currentUnit.army == WorldGlobal.selectedArmy){
				WorldGUI.armyInfo.HideArmyInfo();
				WorldGUI.armyInfo.ShowArmyInfo(WorldGUI.armiesRoster.currentArmy);
			}
			WorldGUI.armiesRoster.currentUnit = null;
			WorldGUI.armiesRoster.Show(WorldGUI.armiesRoster.currentMode);
			WorldGUI.unitSwitcher.RefreshUnitSwitcher();
		}
	}
}
