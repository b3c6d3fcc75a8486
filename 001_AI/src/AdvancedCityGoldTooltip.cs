/*
 * Gold tooltip laid out like the food one: for non-UNHALLOWED cities it lists each nonzero gold
 * source and a total after the general text. Unlike the food lines, values go to string.Format
 * without rounding.
 */
using UnityEngine;

public class AdvancedCityGoldTooltip : MonoBehaviour
{
	public string generalTooltip;
	
	void OnTooltip(bool show)
	{
		if(show)
		{
			WFCity city = CityGlobal.showedCity;

			string text = Localization.Localize(generalTooltip);

            if (city.race != FactionRace.UNHALLOWED)
            {
                text += "\n\n";

                if (city.buildingsGoldCost != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityBuildingsUpkeep"), city.buildingsGoldCost);

                if (city.goldBaseIncome != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityPopulation"), city.goldBaseIncome);

                // Combined as multiplier times base plus flat income: 0.5 * 10 + 3 shows 8.
                if (city.goldMultiplierFromBuildings != 0 || city.goldBuildingIncome != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityBuildings"), city.goldMultiplierFromBuildings * city.goldBaseIncome + city.goldBuildingIncome);

                if (city.goldIncomeMultiplierFromSpells != 0f || city.goldIncomeFromSpells != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCitySpells"), city.goldIncomeMultiplierFromSpells * city.goldBaseIncome + city.goldIncomeFromSpells);

                // Events work only through the multiplier, so the line is multiplier times base
                // income.
                if (city.goldIncomeMultiplierFromEvents != 0f)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityEventsMultiplier"), city.goldIncomeMultiplierFromEvents * city.goldBaseIncome);

                // Resources and tiles show only their flat income; no multiplier is applied to
                // them here.
                if (city.goldResourceIncome != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityResources"), city.goldResourceIncome);

                if (city.goldTileIncome != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityTiles"), city.goldTileIncome);

                if (city.goldFromDisciplines != 0)
                    text += "\n" + string.Format(Localization.Localize("tooltipCityDisciplines"), city.goldFromDisciplines);

                // The total is goldFromCity plus buildingsGoldCost, printed whether or not any
                // line above appeared.
                text += "\n" + string.Format(Localization.Localize("tooltipCityTotal"), city.goldFromCity + city.buildingsGoldCost);
            }
			
			UITooltip.ShowText(text);
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}
}
