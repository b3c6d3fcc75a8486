/*
 * Formats the base tooltip with researchIncome as argument 0. FormatException makes it return the
 * raw template instead.
 */
using UnityEngine;

public class University : WFCityBuilding {

    public University()
    {
    }

    public override string GetTooltipText()
    {
        try
        {
            return string.Format(base.GetTooltipText(), researchIncome);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
