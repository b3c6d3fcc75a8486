/*
 * Formats the base tooltip with productionBonus and goldBonus, each times 100, or returns the raw
 * template on FormatException.
 */
using UnityEngine;

public class RoyalLarder : WFCityBuilding {

    public RoyalLarder()
    {
    }

    public override string GetTooltipText()
    {
        try
        {
            return string.Format(base.GetTooltipText(), productionBonus * 100, goldBonus*100);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
