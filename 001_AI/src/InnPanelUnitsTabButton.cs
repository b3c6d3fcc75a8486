/*
 * Switches the roster window to armies mode. When nothing is selected it defaults to the first
 * army and that army's leader, then redraws the grid from the stored army index.
 */
using UnityEngine;

public class InnPanelUnitsTabButton : MonoBehaviour {

	WorldGUIArmiesRoster ar;

	public void OnClick() {
		ar = WorldGUI.armiesRoster;

		ar.currentMode = 0;
		ar.windowName.key = "hr_ArmiesRoster";
		ar.windowName.Localize();
		ar.armiesSelection.gameObject.SetActive(true);
		ar.heroesSelection.gameObject.SetActive(false);

		if (ar.currentArmy == null && ar.armies.Count > 0)
			ar.currentArmy = ar.armies[0];

		if (ar.currentArmy != null) {
			ar.units = ar.currentArmy.units;
			if (ar.currentUnit == null)
				ar.currentUnit = ar.currentArmy.leader;
		}

		ar.FillArmiesGrid(ar.armyShowIndex);
		ar.ShowSelection();
		ar.RefreshCurrentUnit();
	}
}
