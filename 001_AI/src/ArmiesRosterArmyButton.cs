/*
 * Grid button for one army in the roster. Clicking it selects the army, moves the selection frame
 * onto this button, refills the unit grid and selects the first unit.
 */
using UnityEngine;

public class ArmiesRosterArmyButton: MonoBehaviour
{
	public WorldArmyData army;
	public UISprite frame;
	public UISprite selectionFrame;
	
	void Awake() {
		frame = this.transform.FindChild("Sprite (frame)").GetComponent<UISprite>();
	}
	
	void OnClick() {
		
		WorldGUIArmiesRoster ar = WorldGUI.armiesRoster;
		// Clicking the army already selected returns early, so the current unit is kept.
		if (ar.currentArmyButton != null && ar.currentArmyButton.army == this.army) {
			return;
		}
		if (ar.currentArmyButton != null) {
			ar.currentArmyButton.selectionFrame.enabled = false;
		}
		this.selectionFrame.enabled = true;
		ar.currentArmy = army;
		ar.currentArmyButton = this;
		ar.units = army.units;
		ar.FillUnitsGrid();
		
		// The grid child named 00 is clicked through code so that the first unit becomes current.
		ar.unitsGrid.FindChild("00").GetComponent<ArmiesRosterUnitButton>().OnClick();
	}
}
