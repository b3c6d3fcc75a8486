using System;

/// <summary>
/// Adds the rolled power, in percent, to the unrest of each affected city while the event lasts (a
/// negative power calms it).
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddUnrest : CityEventMultiplier
{
    protected override void Change(WFCity target, int power)
    {
        target.unrest += (float)power / 100f;
    }
}
