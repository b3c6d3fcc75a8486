/*
 * Research tooltip for any race: the general text, a line for each nonzero research source, then
 * researchFromCity as the total.
 */
using UnityEngine;

public class AdvancedCityResearchTooltip : MonoBehaviour
{
	public string generalTooltip;
	
	void OnTooltip(bool show)
	{
		if(show)
		{									
			WFCity city = CityGlobal.showedCity;
			
			string text = Localization.Localize(generalTooltip);

            text += "\n\n";

            if (city.researchBaseIncome != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityPopulation"), city.researchBaseIncome);

            // Combined as multiplier times base plus flat income: 0.5 * 6 + 2 shows 5.
            if (city.researchBuildingsMultiplier != 0 || city.researchBuildingIncome != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityBuildings"), city.researchBuildingsMultiplier * city.researchBaseIncome + city.researchBuildingIncome);

            if (city.researchMultiplierEvents != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityEventsMultiplier"), city.researchMultiplierEvents * city.researchBaseIncome);

            if (city.researchResourceIncome != 0 || city.researchMultiplierResources != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityResources"), city.researchMultiplierResources * city.researchBaseIncome + city.researchResourceIncome);

            if (city.researchTileIncome != 0 || city.researchMultiplierTiles != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCityTiles"), city.researchMultiplierTiles * city.researchBaseIncome + city.researchTileIncome);

            // The spell multiplier scales base plus building income rather than base alone:
            // multiplier 0.1, base 6 and building income 4 show 1.
            if (city.researchMultiplierSpells != 0)
                text += "\n" + string.Format(Localization.Localize("tooltipCitySpells"), city.researchMultiplierSpells * (city.researchBaseIncome + city.researchBuildingIncome));
            
            text += "\n" + string.Format(Localization.Localize("tooltipCityTotal"), city.researchFromCity);
            
			UITooltip.ShowText(text);
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}
}
