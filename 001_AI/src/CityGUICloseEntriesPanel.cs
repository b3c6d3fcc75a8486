/*
 * On click, hides the shared entries panel.
 */
using UnityEngine;

public class CityGUICloseEntriesPanel : MonoBehaviour {
	void OnClick() {
		CityGUI.me.entriesPanelControl.HidePanel();
	}
}
