/*
 * Formats the base tooltip with one argument: the first SPELL_RESISTANCE_BONUS value, left at 0
 * when the building lacks that ability. The raw template is returned if string.Format throws
 * FormatException.
 */
using UnityEngine;

public class RuneEtchersGuild : WFCityBuilding {

    public RuneEtchersGuild()
    {
    }

    public override string GetTooltipText()
    {
        int spellResistance = 0;
        int foodUpkeepReductionPerCombatUnit = 0;
        int[] values;
        if (HasAbility(WFCityBuildingAbilityType.SPELL_RESISTANCE_BONUS, out values))
            spellResistance = values[0]; ;

        try
        {
            return string.Format(base.GetTooltipText(), spellResistance);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
