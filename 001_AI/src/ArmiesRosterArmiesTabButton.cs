/*
 * Switches the shared armies roster to army mode when its tab is clicked. If nothing is selected,
 * it picks a default army and unit, then refills the grid and refreshes the selection and the
 * current unit.
 */
using UnityEngine;

public class ArmiesRosterArmiesTabButton: MonoBehaviour
{
	WorldGUIArmiesRoster ar;
	public UISprite glow;
	
	public void OnClick() {
		gameObject.GetComponent<ArmiesSelectionTab>().OnClick();
		
		ar = WorldGUI.armiesRoster;
		ar.currentMode = 0;
		ar.armiesSelection.gameObject.SetActive(true);
		ar.heroesSelection.gameObject.SetActive(false);
		
		// Falls back to the first army, and then to that army's leader, only when nothing is
		// selected yet.
		if (ar.currentArmy == null && ar.armies.Count > 0) {
			ar.currentArmy = ar.armies[0];
		}
		
		if (ar.currentArmy != null) {
			ar.units = ar.currentArmy.units;
			if (ar.currentUnit == null) {
				ar.currentUnit = ar.currentArmy.leader;
			}
		}
		
		ar.FillArmiesGrid(ar.armyShowIndex);
		ar.ShowSelection();
		ar.RefreshCurrentUnit();
	}
	
	void OnHover(bool isOver) {
		if (!isOver) {
			glow.enabled = false;
		} else {
			glow.enabled = true;
		}
	}
}
