/*
 * Formats the base tooltip with goldBonus times 100, so 0.25 shows as 25. It returns the raw
 * template on FormatException.
 */
using UnityEngine;

public class Bank : WFCityBuilding {

    public Bank()
    {
    }

    public override string GetTooltipText()
    {
        try
        {
            return string.Format(base.GetTooltipText(), goldBonus * 100);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
