/*
 * Formats the base tooltip with productionBonus times 100 as its single argument, or returns the
 * raw template on FormatException.
 */
using UnityEngine;

public class RuneForge : WFCityBuilding {

    public RuneForge()
    {
    }

    public override string GetTooltipText()
    {
        try
        {
            return string.Format(base.GetTooltipText(), productionBonus * 100);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
