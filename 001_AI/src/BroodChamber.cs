/*
 * Formats the base tooltip with the first POPULATION_GROWTH_BONUS value (0 if the ability is
 * absent) and a second argument fixed at 0. It returns the raw template on FormatException.
 */
using UnityEngine;

public class BroodChamber : WFCityBuilding {

    public BroodChamber()
    {
    }

    public override string GetTooltipText()
    {
        int neBonus = 0;
        int foodUpkeepBonus = 0;
        int[] values;
        if (HasAbility(WFCityBuildingAbilityType.POPULATION_GROWTH_BONUS, out values))
            neBonus = values[0]; ;

        try
        {
            return string.Format(base.GetTooltipText(), neBonus, foodUpkeepBonus);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
