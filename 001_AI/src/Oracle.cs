/*
 * Formats the base tooltip with the first VIEW_RANGE_BONUS value and the first UNREST_BONUS value,
 * each 0 when absent. One values array serves both lookups, and FormatException returns the raw
 * template.
 */
using UnityEngine;

public class Oracle : WFCityBuilding {

    public Oracle()
    {
    }

    public override string GetTooltipText()
    {
        int visionBonus = 0;
        int changesUnrest = 0;
        int[] values;
        if (HasAbility(WFCityBuildingAbilityType.VIEW_RANGE_BONUS, out values))
            visionBonus = values[0];
        if (HasAbility(WFCityBuildingAbilityType.UNREST_BONUS, out values))
            changesUnrest = values[0];
        try
        {
            return string.Format(base.GetTooltipText(), visionBonus, changesUnrest);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
