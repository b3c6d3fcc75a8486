/*
 * Builds the food tooltip for the city now on screen. It starts with the localized general text.
 * For cities not of the UNHALLOWED race it then adds one line per nonzero food source and a
 * closing total. UITooltip.ShowText shows the result, and hiding passes null to clear it.
 */
using UnityEngine;

public class AdvancedCityFoodTooltip : MonoBehaviour
{
	public string generalTooltip;
	
	/// <summary>
	/// Gets true when the tooltip should appear and false when it should go away. It reads
	/// CityGlobal.showedCity, so a city must be set when it is shown.
	/// </summary>
	void OnTooltip(bool show)
	{
		if(show)
		{
			WFCity city = CityGlobal.showedCity;

			string text = Localization.Localize(generalTooltip);

            // UNHALLOWED cities get only the general text here; AdvancedCityNETooltip adds its
            // breakdown only for UNHALLOWED cities.
            if (city.race != FactionRace.UNHALLOWED)
            {
                text += "\n\n";

                if (city.buildingsFoodCost != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityBuildingsUpkeep"), city.buildingsFoodCost);

                if (city.MenCount > 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityConsumption"), city.MenCount);

                if (city.foodBaseIncome != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityPopulation"), city.foodBaseIncome);

                // Multiplier lines turn a multiplier into flat food as multiplier times base
                // income plus the flat income, rounded to two decimals: 0.25 * 8 + 2 shows 4.
                if (city.foodMultiplierFromBuildings != 0 || city.foodBuildingIncome != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityBuildings"), System.Math.Round(city.foodMultiplierFromBuildings * city.foodBaseIncome + city.foodBuildingIncome, 2));

                if (city.foodMultiplierFromSpells != 0 || city.foodIncomeFromSpells != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCitySpells"), System.Math.Round(city.foodMultiplierFromSpells * city.foodBaseIncome + city.foodIncomeFromSpells, 2));

                // Events add food only through the multiplier, so this line is base income times
                // the multiplier with no flat part.
                if (city.foodMultiplierEvents != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityEventsMultiplier"), System.Math.Round(city.foodMultiplierEvents * city.foodBaseIncome, 2));

                if (city.foodResourceIncome != 0 || city.foodMultiplierResources != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityResources"), System.Math.Round(city.foodMultiplierResources * city.foodBaseIncome + city.foodResourceIncome, 2));
                
                if (city.foodTileIncome != 0 || city.foodMultiplierTiles != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityTiles"), System.Math.Round(city.foodMultiplierTiles * city.foodBaseIncome + city.foodTileIncome, 2));

                if (city.foodFromDisciplines != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityDisciplines"), System.Math.Round(city.foodFromDisciplines, 2));

                // The total is always printed, even when no line above appeared, and is
                // foodFromCity with buildingsFoodCost added to it.
                text += "\n" + string.Format(Localization.Localize("tooltipCityTotal"), System.Math.Round(city.foodFromCity + city.buildingsFoodCost, 2));
            }
           
			UITooltip.ShowText(text);
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}
}
