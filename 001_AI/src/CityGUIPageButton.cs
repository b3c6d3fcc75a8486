/*
 * Opens the page named by this object's one-based number, so name "3" opens index 2.
 */
using UnityEngine;

public class CityGUIPageButton : MonoBehaviour {
	void OnClick() {
		CityGUI.me.entriesPanelControl.Page(int.Parse(name) - 1);
	}
}
