/*
 * Grid button for one unit; clicking it makes that unit current in the roster and shows it. Army
 * mode and hero mode track their selected buttons separately, so moving the frame in one list
 * leaves the other list's frame alone. Clicking the unit that is already current does nothing.
 */
using UnityEngine;

public class ArmiesRosterUnitButton: MonoBehaviour
{
	public WorldUnitData unit;
	public UISprite frame;
	public UISprite selectionFrame;
	
	void Awake() {
		frame = this.transform.FindChild("Sprite (frame)").GetComponent<UISprite>();
	}
	
	public void OnClick() {
		WorldGUIArmiesRoster ar = WorldGUI.armiesRoster;
		if (ar.currentMode == 0) {
			if (ar.currentUnit == this.unit) {
				return;
			}
			if (ar.currentUnitButton != null) {
				ar.currentUnitButton.selectionFrame.enabled = false;
			}
			ar.currentUnitButton = this;
			ar.currentUnitButton.selectionFrame.enabled = true;
		}else {
			if (ar.currentUnit == this.unit) {
				return;
			}
			if (ar.currentHeroButton != null) {
				ar.currentHeroButton.selectionFrame.enabled = false;
			}
			ar.currentHeroButton = this;
			ar.currentHeroButton.selectionFrame.enabled = true;
		}
		ar.currentUnit = this.unit;
		ar.ShowUnit(unit);
	}
	
}
