/*
 * Holds the building, housing or trade goods choice behind one build-list row. Setting Template
 * makes a throwaway building from it only to read its tooltip text, then destroys that building.
 */
using UnityEngine;

public class CityGUIBuildingEntry : CityGUIListEntry {
	WFCityBuildingTemplate template;
	//for city default entries
	public bool housing;
	public bool tradeGoods;

	public WFCityBuildingTemplate Template {
		get {
			return template;
		}
		set {
			template = value;
			if (template != null) {
				WFCityBuilding building = Singleton<WorldFeaturesManager>.Me.GetBuildingScriptInstance(template.type);
				building.template = value;
				building.ManualStart();
				GetComponent<CityGUIListEntryTooltip>().useText = building.GetTooltipText();
				Destroy(building.gameObject);
			}
		}
	}
}
