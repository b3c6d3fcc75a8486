using System;

/// <summary>
/// Adds the rolled power, in percent, to the unrest of each affected city while the event lasts (a
/// negative power calms it).
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddUnrest : CityEventMultiplier
{
    protected override ref float Value(WFCity target)
    {
        return ref target.unrest;
    }
}
