/*
 * Formats the base tooltip with the second float value of the first ability times 100, returning
 * the raw template on FormatException.
 */
using UnityEngine;

public class Lighthouse : WFCityBuilding {

    public Lighthouse()
    {
    }

    public override string GetTooltipText()
    {
        string lighthouseStat = string.Empty;
        try
        {
            return string.Format(base.GetTooltipText(), abilities[0].floatValues[1]*100);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
