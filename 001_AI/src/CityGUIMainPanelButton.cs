/*
 * On click, passes this object's UIButton to the main panel's ButtonClick.
 */
using UnityEngine;

public class CityGUIMainPanelButton : MonoBehaviour {
	void OnClick() {
		CityGUI.main.ButtonClick(GetComponent<UIButton>());
	}
}
