/*
 * Formats the base tooltip with productionBonus and the first ability's second float value, both
 * times 100. FormatException returns the raw template.
 */
using UnityEngine;

public class Sawmill : WFCityBuilding {

    public Sawmill()
    {
    }

    public override string GetTooltipText()
    {

        try
        {
            return string.Format(base.GetTooltipText(), productionBonus*100, abilities[0].floatValues[1] * 100);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
