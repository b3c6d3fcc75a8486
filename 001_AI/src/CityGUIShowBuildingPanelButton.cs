/*
 * Opens its entries panel on click. On hover it slides to the open-buttons parent's x, and when
 * the pointer leaves it slides back to the main panel's stop point, each move keeping its own
 * height and taking 0.1 seconds.
 */
using UnityEngine;

public class CityGUIShowBuildingPanelButton : MonoBehaviour {
	public string myPanelClassName;
	
	public void OnClick() {
		CityGUI.me.entriesPanelControl.ShowPanel(this);
	}

	void OnHover(bool over) {
		if (over) {
			Vector3 pos = CityGUI.me.entriesPanelControl.openButtonsParent.position;
			pos.y = transform.position.y;
			iTween.MoveTo(gameObject, pos, 0.1f);
		} else {
			Vector3 pos = CityGUI.main.listButtonStopTransform.position;
			pos.y = transform.position.y;
			iTween.MoveTo(gameObject, pos, 0.1f);
		}
	}
}
