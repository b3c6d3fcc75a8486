/*
 * Formats the base tooltip with productionBonus times 100, so 0.5 shows as 50. FormatException
 * returns the raw template.
 */
using UnityEngine;

public class EngineersGuild : WFCityBuilding {

    public EngineersGuild()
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
