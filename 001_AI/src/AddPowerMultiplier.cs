using System;

/// <summary>
/// Raises (or lowers) the power income multiplier of each affected city by the rolled power, in
/// percent, while the event lasts.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddPowerMultiplier : CityEventMultiplier
{
    protected override void Change(WFCity target, int power)
    {
        target.powerIncomeMultiplier += (float)power / 100f;
    }
}
