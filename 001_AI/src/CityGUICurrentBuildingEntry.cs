/*
 * List row that holds an existing city building.
 */
using UnityEngine;

public class CityGUICurrentBuildingEntry : CityGUIListEntry {
	public WFCityBuilding building;
}
