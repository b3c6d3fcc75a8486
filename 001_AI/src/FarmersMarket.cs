/*
 * Formats the base tooltip with foodIncome and the first MAX_POPULATION_BONUS value read as a
 * float, or 0 when the building lacks that ability. The raw template is returned on
 * FormatException.
 */
using UnityEngine;

public class FarmersMarket : WFCityBuilding {

    public FarmersMarket()
    {
    }

    public override string GetTooltipText()
    {
        float farmerMarketHappiness = 0;
        float[] values;
        if (HasAbility(WFCityBuildingAbilityType.MAX_POPULATION_BONUS, out values))
            farmerMarketHappiness = values[0]; ;
        try
        {
            return string.Format(base.GetTooltipText(), foodIncome, farmerMarketHappiness);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
