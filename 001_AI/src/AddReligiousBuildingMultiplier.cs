using System;

/// <summary>
/// Raises (or lowers) what the religious buildings of each affected city give by the rolled power,
/// in percent, while the event lasts.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddReligiousBuildingMultiplier : CityEventMultiplier
{
    protected override void Change(WFCity target, int power)
    {
        target.religiousBuildingMultiplier += (float)power / 100f;
    }
}
