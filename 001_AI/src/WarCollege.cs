/*
 * Formats the base tooltip with a single argument: the first XP_BONUS value when the building has
 * that ability, and 0 otherwise. FormatException returns the raw template.
 */
using UnityEngine;

public class WarCollege : WFCityBuilding {

    public WarCollege()
    {
    }

    public override string GetTooltipText()
    {
        int xpBonus = 0;
        int attackBonus = 0;
        int[] values;
        if (HasAbility(WFCityBuildingAbilityType.XP_BONUS, out values))
            xpBonus = values[0]; ;

        try
        {
            return string.Format(base.GetTooltipText(), xpBonus);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
