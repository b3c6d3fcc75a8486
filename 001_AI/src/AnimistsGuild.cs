/*
 * Formats the base tooltip with foodIncome, the negated first UNREST_BONUS value and the first
 * HEALING_BONUS value times 100. It falls back to the raw template on FormatException.
 */
using UnityEngine;

public class AnimistsGuild : WFCityBuilding {

    public AnimistsGuild()
    {
    }

    public override string GetTooltipText()
    {
        // The ability lookups sit inside the try, but only FormatException is caught, so other
        // exceptions raised here reach the caller.
        try
        {
            float unrestBonus = 0;
            int[] values;
            if (HasAbility(WFCityBuildingAbilityType.UNREST_BONUS, out values))
                unrestBonus = values[0]; ;
            float healingB = 0;

            float[] values2;
            if (HasAbility(WFCityBuildingAbilityType.HEALING_BONUS, out values2))
                healingB = values[0]; ;
            return string.Format(base.GetTooltipText(), foodIncome, -(int)values[0], values2[0] * 100);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
