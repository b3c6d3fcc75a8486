/*
 * Formats the base tooltip with productionBonus times 100, falling back to the raw template on
 * FormatException.
 */
using UnityEngine;

public class Stable : WFCityBuilding {


    public Stable()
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
