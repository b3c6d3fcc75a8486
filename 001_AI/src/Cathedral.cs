/*
 * Formats the base tooltip with the first UNREST_BONUS value (0 if absent) followed by
 * powerIncome. On FormatException the raw template is returned unchanged.
 */
using UnityEngine;

public class Cathedral : WFCityBuilding {

    public Cathedral()
    {
    }

    public override string GetTooltipText()
    {
        int unrestBonus = 0;
        int[] values;
        if (HasAbility(WFCityBuildingAbilityType.UNREST_BONUS, out values))
        unrestBonus = values[0]; ;

        try
        {
            return string.Format(base.GetTooltipText(), unrestBonus, powerIncome);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
