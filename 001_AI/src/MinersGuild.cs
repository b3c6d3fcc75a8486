/*
 * Formats the base tooltip with productionBonus and the first ADJACENT_RESOURCE_BONUS_ALL_ONE
 * value, both times 100; the latter is 0 without the ability. On FormatException the raw template
 * is returned.
 */
using UnityEngine;

public class MinersGuild : WFCityBuilding {

    public MinersGuild()
    {
    }

    public override string GetTooltipText()
    {
        try
        {
            float adjBonus = 0;

            float[] values;
            if (HasAbility(WFCityBuildingAbilityType.ADJACENT_RESOURCE_BONUS_ALL_ONE, out values))
                adjBonus = values[0]; ;
            return string.Format(base.GetTooltipText(), productionBonus * 100, adjBonus * 100);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
