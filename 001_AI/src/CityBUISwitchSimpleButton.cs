/*
 * On click, calls SwitchSimple on the shared entries panel control.
 */
using UnityEngine;

public class CityBUISwitchSimpleButton : MonoBehaviour {
	void OnClick() {
		CityGUI.me.entriesPanelControl.SwitchSimple();
	}
}
