/*
 * Formats the base tooltip with the first ADJACENT_TILE_BONUS_ONE value times 100 (0.5 shows as
 * 50), or 0 when the ability is missing. FormatException yields the raw template.
 */
using UnityEngine;

public class Fishery : WFCityBuilding {

    public Fishery()
    {
    }

    public override string GetTooltipText()
    {
        float fisheryBonus = 0;
        float[] values;
        if (HasAbility(WFCityBuildingAbilityType.ADJACENT_TILE_BONUS_ONE, out values))
            fisheryBonus = values[0];
        try
        {
            return string.Format(base.GetTooltipText(), fisheryBonus * 100);
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
