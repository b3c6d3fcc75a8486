/*
 * Formats the base tooltip with foodIncome, returning the unformatted template if string.Format
 * throws FormatException.
 */
using UnityEngine;

public class Smokehouse : WFCityBuilding {

    public Smokehouse()
    {
    }

    public override string GetTooltipText()
    {

        try
        {
            return string.Format(base.GetTooltipText(), foodIncome);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
