/*
 * Formats the base tooltip with productionBonus and the second float value of the first ability,
 * both times 100. Only FormatException falls back to the raw template.
 */
using UnityEngine;

public class ForestersGuild : WFCityBuilding {


    public ForestersGuild()
    {
    }

    public override string GetTooltipText()
    {

        string categories = string.Empty;
        try
        {
            return string.Format(base.GetTooltipText(), productionBonus * 100, abilities[0].floatValues[1] * 100);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
