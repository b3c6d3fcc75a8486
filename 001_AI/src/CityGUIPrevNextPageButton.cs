/*
 * On click, moves the entries panel one page back if prev is set, otherwise forward.
 */
using UnityEngine;

public class CityGUIPrevNextPageButton : MonoBehaviour {
	public bool prev;

	void OnClick() {
		if (prev) {
			CityGUI.me.entriesPanelControl.PrevPage();
		} else {
			CityGUI.me.entriesPanelControl.NextPage();
		}
	}
}
