/*
 * Chooses tooltip arguments by the race of CityGlobal.showedCity. For UNHALLOWED it passes neBonus
 * times 100 and powerIncome; otherwise it passes the first UNREST_BONUS value (0 if absent) and
 * powerIncome. Either branch returns the raw template when string.Format throws FormatException.
 */
using UnityEngine;

public class Pantheon : WFCityBuilding {

    public Pantheon()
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
                return string.Format(base.GetTooltipText(), 100f * neBonus, powerIncome);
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
