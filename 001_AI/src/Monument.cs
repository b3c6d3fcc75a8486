/*
 * Formats the base tooltip with the negated first UNREST_BONUS value, so a value of 2 shows as -2.
 * FormatException returns the raw template.
 */
using UnityEngine;

public class Monument : WFCityBuilding {

    public Monument()
    {
    }

    public override string GetTooltipText()
    {
        try
        {
            float adjBonus = 0;
            int[] values;
            if (HasAbility(WFCityBuildingAbilityType.UNREST_BONUS, out values))
                adjBonus = values[0]; ;
            return string.Format(base.GetTooltipText(), -adjBonus);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
