/*
 * Formats the base tooltip with the first XP_BONUS value and the first REDUCE_UNITS_COST value
 * times 100, each 0 when its ability is absent. For example, a cost reduction of 0.25 shows as 25.
 * On FormatException the raw template is returned.
 */
using UnityEngine;

public class HallOfHeroes : WFCityBuilding {

    public HallOfHeroes()
    {
    }

    public override string GetTooltipText()
    {
        int xpBonus = 0;
        float costReductionForUnits = 0;
        int[] values;
        
        if (HasAbility(WFCityBuildingAbilityType.XP_BONUS, out values))
            xpBonus = values[0]; ;
        float[] values2;
        if (HasAbility(WFCityBuildingAbilityType.REDUCE_UNITS_COST, out values2))
            costReductionForUnits = values2[0]; ;

        try
        {
            return string.Format(base.GetTooltipText(), xpBonus, (costReductionForUnits * 100));
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
