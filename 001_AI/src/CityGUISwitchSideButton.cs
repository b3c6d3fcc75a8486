/*
 * Clicking asks the shared entries panel control to switch side.
 */
using UnityEngine;

public class CityGUISwitchSideButton : MonoBehaviour {

	
	void OnClick() {
		CityGUI.me.entriesPanelControl.SwitchSide();
	}
}
