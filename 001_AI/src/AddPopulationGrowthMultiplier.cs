using System;

/// <summary>
/// Raises (or lowers) the population growth multiplier of each affected city by the rolled power,
/// in percent, while the event lasts.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddPopulationGrowthMultiplier : CityEventMultiplier
{
    protected override ref float Value(WFCity target)
    {
        return ref target.populationGrowthMultiplier;
    }
}
