/*
 * Formats the base tooltip with researchIncome and the first REDUCE_UNITS_COST value times 100,
 * which is 0 if the ability is absent. FormatException falls back to the raw template.
 */
using UnityEngine;

public class HallOfStories : WFCityBuilding {

    public HallOfStories()
    {
    }

    public override string GetTooltipText()
    {
        float costReductionForUnits = 0;
        float[] values;
        if (HasAbility(WFCityBuildingAbilityType.REDUCE_UNITS_COST, out values))
            costReductionForUnits = values[0]; ;
        try
        {
            return string.Format(base.GetTooltipText(), researchIncome, (costReductionForUnits * 100));
        }
        catch (System.FormatException)
        {
            return base.GetTooltipText();
        }
    }
}
