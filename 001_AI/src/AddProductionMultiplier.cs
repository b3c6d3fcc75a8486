using System;

/// <summary>
/// Raises (or lowers) the production multiplier of each affected city by the rolled power, in
/// percent, while the event lasts.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddProductionMultiplier : CityEventMultiplier
{
    protected override void Change(WFCity target, int power)
    {
        target.productionMultiplierEvents += (float)power / 100f;
    }
}
