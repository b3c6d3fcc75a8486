using System;

/// <summary>
/// Raises (or lowers) the gold income multiplier of each affected city by the rolled power, in
/// percent, while the event lasts.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddGoldMultiplier : CityEventMultiplier
{
    protected override void Change(WFCity target, int power)
    {
        target.goldIncomeMultiplierFromEvents += (float)power / 100f;
    }
}
