/*
 * Roster portrait button that selects its unit. It moves the glow frame from the previously
 * selected button to itself, tracking armies mode and heroes mode separately, then shows the unit.
 */
using UnityEngine;

public class InnPanelUnitButton : MonoBehaviour {

	public WorldUnitData unit;
	public UISprite frame;

	void Awake() {
		frame = transform.FindChild("Sprite (frame)").GetComponent<UISprite>();
	}

	public void OnClick() {
		if (WorldGUI.armiesRoster.currentMode == 0) {
			// Clicking the unit that is already selected returns early, so ShowUnit is not called
			// again.
			if (WorldGUI.innGUI.currentUnitButton != null && WorldGUI.innGUI.currentUnitButton.unit == unit)
				return;

			if (WorldGUI.innGUI.currentUnitButton != null)
				WorldGUI.innGUI.currentUnitButton.frame.spriteName = "frame";
			frame.spriteName = "frame_glow";
			WorldGUI.innGUI.currentUnitButton = this;
		} else {
			if (WorldGUI.innGUI.currentHeroButton != null && WorldGUI.innGUI.currentHeroButton.unit == unit)
				return;

			if (WorldGUI.innGUI.currentHeroButton != null)
				WorldGUI.innGUI.currentHeroButton.frame.spriteName = "frame_heros";
			frame.spriteName = "frame_heros_glow";
			WorldGUI.innGUI.currentHeroButton = this;
		}

		WorldGUI.armiesRoster.currentUnit = unit;
		WorldGUI.armiesRoster.ShowUnit(unit);
	}
}
