/*
 * Formats the base tooltip with foodIncome and the first FOOD_STORAGE_BONUS value, which stays 0
 * without that ability. FormatException returns the raw template.
 */
using UnityEngine;

public class Granary : WFCityBuilding {

    public Granary()
    {
    }

    public override string GetTooltipText()
    {
        int foodStorage = 0;

        int[] values;
        if (HasAbility(WFCityBuildingAbilityType.FOOD_STORAGE_BONUS, out values))
            foodStorage = values[0]; ;
        try
        {
            return string.Format(base.GetTooltipText(), foodIncome, foodStorage);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
