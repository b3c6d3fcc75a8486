/*
 * Branches on the race of CityGlobal.showedCity. UNHALLOWED gets neBonus times 100 and
 * powerIncome; any other race gets the first UNREST_BONUS value, looked up only in that branch and
 * 0 when absent, plus powerIncome. Each branch returns the unformatted template if string.Format
 * throws FormatException.
 */
using UnityEngine;

public class Temple : WFCityBuilding {

    public Temple()
    {
    }

    public override string GetTooltipText()
    {
        int changesUnrest = 0;
        int[] values;

        if (CityGlobal.showedCity.race == FactionRace.UNHALLOWED)
        {
            try
            {
                return string.Format(base.GetTooltipText(), 100f *neBonus, powerIncome);
            }
            catch (System.FormatException)
            {
                return base.GetTooltipText();
            }


        }
        else
        {
            if (HasAbility(WFCityBuildingAbilityType.UNREST_BONUS, out values))
                changesUnrest = values[0];
            try
            {
                return string.Format(base.GetTooltipText(), changesUnrest, powerIncome);
            }
            catch (System.FormatException)
            {
                return base.GetTooltipText();
            }
        }
        
    }
}
