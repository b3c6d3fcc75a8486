/*
 * Shows the NE breakdown only for UNHALLOWED cities, the reverse of the food and gold tooltips, so
 * other races see just the general text. Nonzero sources are listed, then neFromCity as the total.
 */
using UnityEngine;

public class AdvancedCityNETooltip : MonoBehaviour
{
	public string generalTooltip;
	
	void OnTooltip(bool show)
	{
		if(show)
		{
			WFCity city = CityGlobal.showedCity;

			string text = Localization.Localize(generalTooltip);
            
            if (city.race == FactionRace.UNHALLOWED)
            {
                text += "\n\n";

                // Men count is listed under the consumption key, as in the food tooltip.
                if (city.MenCount > 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityConsumption"), city.MenCount);

                if (city.neBaseIncome != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityPopulation"), city.neBaseIncome);

                if (city.neBuildingsMultiplier != 0 || city.neBuildingIncome != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityBuildings"), city.neBuildingsMultiplier * city.neBaseIncome + city.neBuildingIncome);

                // Spell and event lines are multiplier times base income with no flat part: 0.1 *
                // 20 shows 2.
                if (city.neMultiplierSpells != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCitySpells"), city.neMultiplierSpells * city.neBaseIncome);
                
                if (city.neMultiplierEvents != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityEventsMultiplier"), city.neMultiplierEvents * city.neBaseIncome);

                if (city.neResourceIncome != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityResources"), city.neResourceIncome);

                // The tile line is the only one rounded here: flat tile income plus base times the
                // tile multiplier, to two decimals.
                if (city.neTileIncome != 0 || city.neTilesMultiplier != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityTiles"), System.Math.Round(city.neTileIncome + city.neBaseIncome * city.neTilesMultiplier, 2));

                // The total is neFromCity itself, with no upkeep added back.
                text += "\n" + string.Format(Localization.Localize("tooltipCityTotal"), city.neFromCity);
            }

			UITooltip.ShowText(text);
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}
}
