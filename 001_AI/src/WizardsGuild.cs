/*
 * Formats the base tooltip with researchIncome, and returns the base text unformatted if
 * string.Format throws FormatException.
 */
using UnityEngine;

public class WizardsGuild : WFCityBuilding {


    public WizardsGuild()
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
