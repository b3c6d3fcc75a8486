/*
 * Formats the base tooltip with two arguments: the first AC_BONUS value (0 without that ability)
 * and foodUpkeepReductionPerCombatUnit, which stays 0. FormatException returns the raw template.
 */
using UnityEngine;

public class ArmorersGuild : WFCityBuilding {

    public ArmorersGuild()
    {
    }

    public override string GetTooltipText()
    {
        int acBonus = 0;
        int foodUpkeepReductionPerCombatUnit = 0;
        int[] values;
        if (HasAbility(WFCityBuildingAbilityType.AC_BONUS, out values))
            acBonus = values[0]; ;

        try
        {
            return string.Format(base.GetTooltipText(), acBonus, foodUpkeepReductionPerCombatUnit);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
