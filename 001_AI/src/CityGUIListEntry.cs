/*
 * Base component for one row in the city screen lists, holding the labels and widgets each row
 * fills in. GetData turns the four row kinds into one set of out values by exact runtime type. A
 * current-building row gives only its building, a building row gives its template and flags, and a
 * unit row gives its unit template. Any other type is cast to a queue row and read from its queue
 * entry.
 */
using UnityEngine;

public class CityGUIListEntry : MonoBehaviour {
	public CityGUIListButton button;
	public GameObject goldUpkeep;
	public GameObject foodUpkeep;
	public GameObject manaUpkeep;
	public GameObject neUpkeep;
	public UIWidget chainStart, goldEnd, foodEnd, manaEnd, neEnd;
	public UILabel nameLabel, costLabel, turnsLabel;
	public UILabel goldUpkeepLabel, foodUpkeepLabel, manaUpkeepLabel, neUpkeepLabel;
	public UILabel scrapValueLabel;
	public UILabel prerqLabel;
	public Transform spawnPoint;
	
	public void GetData(out bool housing, out bool tradeGoods, out WFCityBuildingTemplate bTemplate, out WFCityBuilding building, out WorldUnitTemplate uTemplate) {
		if (GetType() == typeof(CityGUICurrentBuildingEntry)) {
			var cgui = (CityGUICurrentBuildingEntry) this;
			housing = false;
			tradeGoods = false;
			bTemplate = null;
			building = cgui.building;
			uTemplate = null;
		} else if (GetType() == typeof(CityGUIBuildingEntry)) {
			var cgui = (CityGUIBuildingEntry) this;
			housing = cgui.housing;
			tradeGoods = cgui.tradeGoods;
			bTemplate = cgui.Template;
			building = null;
			uTemplate = null;
		} else if (GetType() == typeof(CityGUIUnitEntry)) {
			var cgui = (CityGUIUnitEntry) this;	
			housing = false;
			tradeGoods = false;
			bTemplate = null;
			building = null;
			uTemplate = cgui.template;
		} else {
			var cgui = (CityGUIQueueEntry) this;
			housing = cgui.qentry.housing;
			tradeGoods = cgui.qentry.tradeGoods;
			bTemplate = cgui.qentry.building;
			building = null;
			uTemplate = cgui.qentry.unit;
		}
	}

	void OnDoubleClick() {
		// Double-click acts as a click on the row's button while that button is active, except on
		// queue rows.
		if (GetType() != typeof(CityGUIQueueEntry) && button != null && button.gameObject.activeSelf) {
			button.OnClick();
		}
	}

	void OnScroll(float delta) {
		// Queue rows keep scrolling to themselves instead of passing it to the entries panel.
		if (GetType() != typeof(CityGUIQueueEntry)) {
			CityGUI.me.entriesPanelControl.HandleScroll(delta, null);
		}
	}
}
