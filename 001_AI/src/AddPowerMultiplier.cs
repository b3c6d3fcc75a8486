using System;

/// <summary>
/// Raises (or lowers) the power income multiplier of each affected city by the rolled power, in
/// percent, while the event lasts.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddPowerMultiplier : CityEventMultiplier
{
    protected override ref float Value(WFCity target)
    {
        return ref target.powerIncomeMultiplier;
    }
}
