using System;

/// <summary>
/// Raises (or lowers) the population growth multiplier of each affected city by the rolled power,
/// in percent, while the event lasts.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddPopulationGrowthMultiplier : CityEventMultiplier
{
    protected override void Change(WFCity target, int power)
    {
        target.populationGrowthMultiplier += (float)power / 100f;
    }
}
