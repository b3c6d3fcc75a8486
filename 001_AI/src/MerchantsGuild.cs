/*
 * Formats the base tooltip with goldBonus scaled by 100, falling back to the unformatted template
 * when string.Format throws FormatException.
 */
using UnityEngine;

public class MerchantsGuild : WFCityBuilding {

    public MerchantsGuild()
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
