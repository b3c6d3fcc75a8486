/*
 * Formats the base tooltip with one argument: the first XP_BONUS value, or 0 when the ability is
 * absent. It returns the raw template if string.Format throws FormatException.
 */
using UnityEngine;

public class FightersGuild : WFCityBuilding {



    public FightersGuild()
    {
    }

    public override string GetTooltipText()
    {
        int xpBonus = 0;
        int attackBonus = 0 ;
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
