/*
 * Unit row whose tooltip is the localized description keyed by the unit's id.
 */
using UnityEngine;

public class CityGUIUnitEntry : CityGUIListEntry {
	public WorldUnitTemplate template;

	void OnTooltip(bool show) {
		if (show) {
			UITooltip.ShowText(Localization.Localize("unit_" + template.id + "desc"));
		} else {
			UITooltip.ShowText(null);
		}
	}
}
