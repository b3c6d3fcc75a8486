/*
 * Tooltip that shows build progress as done/total for the city's current build entry, except for
 * housing and trade goods. Done is BuildCost minus the productionCost of the unit under
 * construction, or of the building when there is no unit: cost 60 and productionCost 45 show
 * 15/60.
 */
using UnityEngine;

public class CityGUIProductionProgressTooltip : MonoBehaviour {
	void OnTooltip(bool show) {
		if (show && CityGlobal.showedCity.CurrentBuildEntry != null && !CityGlobal.showedCity.housing && !CityGlobal.showedCity.tradeGoods) {
			if(CityGlobal.showedCity.constructedUnit != null)
                UITooltip.ShowText(System.Math.Round(CityGlobal.showedCity.CurrentBuildEntry.BuildCost - CityGlobal.showedCity.constructedUnit.productionCost) + "/" + CityGlobal.showedCity.CurrentBuildEntry.BuildCost);
			else
                UITooltip.ShowText(System.Math.Round(CityGlobal.showedCity.CurrentBuildEntry.BuildCost - CityGlobal.showedCity.constructedBuilding.productionCost, 2) + "/" + CityGlobal.showedCity.CurrentBuildEntry.BuildCost);
		} else {
			UITooltip.ShowText(null);
		}
	}
}
