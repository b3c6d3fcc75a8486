/*
 * Removes one item from the build queue, taking it from the row when none was set directly.
 * Removing the head item also clears the buildings under construction and has the city start on
 * the new head.
 */
using UnityEngine;

public class CityGUIRemoveFromQueueButton : CityGUIListButton {
	public WFCityBuildQueueEntry qentry;

	public override void OnClick() {
		if (CityGlobal.readOnly) return;
		
		if (qentry == null && entry != null) {
			qentry = ((CityGUIQueueEntry) entry).qentry;
		}
		
		bool shouldRemoveCurrentlyBuildedBuildings = false;
		if (CityGlobal.showedCity.buildQueue.Count > 0) {
			// The head must be checked before Remove, which moves the next item to index 0.
			if (qentry == CityGlobal.showedCity.buildQueue[0]) {
				shouldRemoveCurrentlyBuildedBuildings = true;
			}

			CityGlobal.showedCity.buildQueue.Remove(qentry);
			CityGlobal.showedCity.RefreshBuildQueue();
			
			if (shouldRemoveCurrentlyBuildedBuildings) {
				CityGlobal.showedCity.RemoveCurrentlyBuildedBuildings();
				CityGlobal.showedCity.HandleFirstBuildQueueEntry();
			}

			CityGUI.Refresh(true);
			CityGlobal.Refresh();
		}
	}
}
