using System;

/// <summary>
/// Raises (or lowers) the healing of armies in each affected city by the rolled power, in percent,
/// while the event lasts.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddHealingRate : CityEventMultiplier
{
    protected override void Change(WFCity target, int power)
    {
        target.localFlags[(int)CityLocalFlagsEnum.NATURAL_HEALING_MODIFIER] += power;
    }
}
