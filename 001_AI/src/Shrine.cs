/*
 * Looks up the first UNREST_BONUS value for every race before branching. When
 * CityGlobal.showedCity is UNHALLOWED it formats the base tooltip with neBonus times 100 and
 * powerIncome; otherwise it uses that unrest value and powerIncome. FormatException in either
 * branch returns the raw template.
 */
using UnityEngine;

public class Shrine : WFCityBuilding {

    public Shrine()
    {
    }

    public override string GetTooltipText()
    {
        int changesUnrest = 0;
        int[] values;
        if (HasAbility(WFCityBuildingAbilityType.UNREST_BONUS, out values))
            changesUnrest = values[0]; ;
        
        try
        {
            if (CityGlobal.showedCity.race == FactionRace.UNHALLOWED)
            {
                return string.Format(base.GetTooltipText(), 100f *neBonus, powerIncome);
            }
            else
            {
                return string.Format(base.GetTooltipText(), changesUnrest, powerIncome);
            }

        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
