/*
 * Fills the base tooltip template with powerIncome as argument 0. If string.Format throws
 * FormatException, the unformatted template is returned instead.
 */
using UnityEngine;

public class AlchemistsGuild : WFCityBuilding {

    public AlchemistsGuild()
    {
    }
    public override string GetTooltipText()
    {
        try
        {
            return string.Format(base.GetTooltipText(), powerIncome);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
