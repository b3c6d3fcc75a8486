/*
 * Power tooltip for the shown city, for every race: the general text, a line for each nonzero
 * power source, and powerFromCity as the total.
 */
using UnityEngine;

public class AdvancedCityPowerTooltip : MonoBehaviour
{
	public string generalTooltip;
	
	void OnTooltip(bool show)
	{
		if(show)
		{
			WFCity city = CityGlobal.showedCity;

			string text = Localization.Localize(generalTooltip);			
			
            // There is no race check in this tooltip, so the separator is always added.
            text += "\n\n";

            // Each line prints its stored flat value directly; no multiplier is combined with base
            // income here.
            if (city.powerBaseIncome != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityPopulation"), city.powerBaseIncome);

            if (city.powerBuildingIncome != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityBuildings"), city.powerBuildingIncome);

            if (city.powerFromDisciplines != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityDisciplines"), city.powerFromDisciplines);

            if (city.powerFeaturesIncome != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityFeatures"), city.powerFeaturesIncome);

            if (city.powerResourceIncome != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityResources"), city.powerResourceIncome);

            if (city.powerTileIncome != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityTiles"), city.powerTileIncome);

            if (city.powerFromSpells != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCitySpells"), city.powerFromSpells);

            // The total is printed even when every source above was zero.
            text += "\n" + string.Format(Localization.Localize("tooltipCityTotal"), city.powerFromCity);

			UITooltip.ShowText(text);
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}
}
