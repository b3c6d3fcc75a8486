/*
 * Opens the equipment panel for the roster's current unit on the world map, or for
 * UnitPanel.showedUnit during battle. CloseEQ only records whether this button should also be
 * hidden. OnAlphaComplete later hides the panel, hides this button if that flag is set, and clears
 * the roster's eqOn.
 */
using UnityEngine;

public class ArmiesRosterEQButton: MonoBehaviour
{
	public Transform eqStartPos;
	public Transform eqEndPos;
	
	public GameObject roster;
	
	public UIPanel eqPanel;
	
	bool tmp;
	
	void OnClick() {
		OpenEQ();
	}
	
	public void OpenEQ() {
		if (!BattleGlobal.isBattleNow) {
			WorldGUI.armiesRoster.eqOn = true;
			eqPanel.GetComponent<ArmiesRosterEQPanel>().ShowUnitEQ(WorldGUI.armiesRoster.currentUnit);
		} else {
			eqPanel.GetComponent<ArmiesRosterEQPanel>().ShowUnitEQ(UnitPanel.showedUnit);
		}
	}
	public void CloseEQ(bool deactivateButton=false) {
		tmp = deactivateButton;
	}
	
	void OnAlphaUpdate(float v) {
		eqPanel.alpha = v;
	}
	
	void OnAlphaComplete() {
		eqPanel.gameObject.SetActive(false);
		if (tmp) {
			this.gameObject.SetActive(false);
		}
		WorldGUI.armiesRoster.eqOn = false;
	}
}
