/*
 * Production tooltip for any race: after the general text it lists each nonzero production source
 * and ends with productionFromCity as the total.
 */
using UnityEngine;

public class AdvancedCityProductionTooltip : MonoBehaviour
{
	public string generalTooltip;
	
	void OnTooltip(bool show)
	{
		if(show)
		{
			WFCity city = CityGlobal.showedCity;

			string text = Localization.Localize(generalTooltip);

            text += "\n\n";

            if (city.productionBaseIncome != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityPopulation"), city.productionBaseIncome);

            // Combined as multiplier times productionBaseIncome plus flat income: 0.2 * 15 + 4
            // shows 7.
            if (city.productionMultiplierBuildings != 0 || city.productionBuildingIncome != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityBuildings"), city.productionMultiplierBuildings * city.productionBaseIncome + city.productionBuildingIncome);

            // Spells and events have no flat part, so each line is just its multiplier times base
            // income.
            if (city.productionMultiplierSpells != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCitySpells"), city.productionMultiplierSpells * city.productionBaseIncome);
            
            if (city.productionMultiplierEvents != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityEventsMultiplier"), city.productionMultiplierEvents * city.productionBaseIncome);

            if (city.productionResourceIncome != 0 || city.productionMultiplierResources != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityResources"), city.productionMultiplierResources * city.productionBaseIncome + city.productionResourceIncome);

            // Only the tile line is rounded to two decimals; the other lines print as computed.
            if (city.productionTileIncome != 0 || city.productionMultiplierTiles != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityTiles"), System.Math.Round(city.productionMultiplierTiles * city.productionBaseIncome + city.productionTileIncome, 2));
            
            if (city.productionFromDisciplines != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityDisciplines"), city.productionFromDisciplines);
            
            // The total always prints and is productionFromCity itself.
            text += "\n" + string.Format(Localization.Localize("tooltipCityTotal"), city.productionFromCity);

			UITooltip.ShowText(text);
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}
}
