using System;

/// <summary>
/// Raises (or lowers) the gold income multiplier of each affected city by the rolled power, in
/// percent, while the event lasts.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddGoldMultiplier : CityEventMultiplier
{
    protected override ref float Value(WFCity target)
    {
        return ref target.goldIncomeMultiplierFromEvents;
    }
}
