/*
 * On click, unless read-only, starts CityGUI's remove coroutine for this row's existing building.
 */
using UnityEngine;

public class CityGUIRemoveBuildingButton : CityGUIListButton {
	public override void OnClick() {
		if (CityGlobal.readOnly) return;
		
		StartCoroutine(CityGUI.RemoveCoroutine(this, ((CityGUICurrentBuildingEntry) entry).building));
	}

	void OnScroll(float delta) {
		CityGUI.me.entriesPanelControl.HandleScroll(delta, null);
	}
}
