using System;

/// <summary>
/// Raises (or lowers) the research multiplier of each affected city by the rolled power, in
/// percent, while the event lasts.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddResearchMultiplier : CityEventMultiplier
{
    protected override void Change(WFCity target, int power)
    {
        target.researchMultiplierEvents += (float)power / 100f;
    }
}
