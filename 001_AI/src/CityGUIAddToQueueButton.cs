/*
 * On click, turns the list row this button belongs to into a new build-queue item for the shown
 * city, unless the screen is read-only. A unit row gives a unit item, and a building row gives a
 * building, housing or trade goods item, checked in that order. Housing and trade goods may each
 * be queued only once. When the new item is the queue's only one, the city is told to start on it,
 * and then the city data and the GUI refresh.
 */
using UnityEngine;
using System.Linq;

public class CityGUIAddToQueueButton : CityGUIListButton {
	public override void OnClick() {
		if (CityGlobal.readOnly) return;
		
		WFCityBuildQueueEntry item = new WFCityBuildQueueEntry();
		bool duplicate = false;
		if (entry.GetType() == typeof(CityGUIUnitEntry)) {
			item.unit = ((CityGUIUnitEntry) entry).template;
		} else if (((CityGUIBuildingEntry) entry).Template != null) {
			item.building = ((CityGUIBuildingEntry) entry).Template;
			item.housing = false;
			item.tradeGoods = false;
			MasterAudio.PlaySoundAndForget("ui_town_panel_build");
		} else if (((CityGUIBuildingEntry) entry).housing) {
			item.building = null;
			item.housing = true;
			item.tradeGoods = false;
			// A second housing click finds the existing one, so the queue stays unchanged.
			if (CityGlobal.showedCity.buildQueue.Where(e => e.housing).Count() > 0) duplicate = true;
		} else if (((CityGUIBuildingEntry) entry).tradeGoods) {
			item.building = null;
			item.housing = false;
			item.tradeGoods = true;
			if (CityGlobal.showedCity.buildQueue.Where(e => e.tradeGoods).Count() > 0) duplicate = true;
		}
		if (!duplicate) {
			item.city = CityGlobal.showedCity;
			CityGlobal.showedCity.buildQueue.Add(item);
			// A count of 1 means the queue was empty before this add.
			if (CityGlobal.showedCity.buildQueue.Count == 1) {
				CityGlobal.showedCity.HandleFirstBuildQueueEntry();
			}

			CityGlobal.Refresh();
			CityGUI.Refresh(true);
		}
	}

	void OnScroll(float delta) {
        CityGUI.me.entriesPanelControl.HandleScroll(delta, null);
	}
}
