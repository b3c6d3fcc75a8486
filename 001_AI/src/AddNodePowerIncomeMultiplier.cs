using System;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Raises (or lowers) the power that the nodes of the ruler who meets the event give, by the
/// rolled power in percent, while the event lasts. Applied once per event however many cities it
/// affects.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddNodePowerIncomeMultiplier : BaseEventEffect
{
    /// <remarks/>
    public ValueRandomness power;

    [XmlIgnore]
    public int finalBonus;

    [XmlIgnore]
    public bool appliedOnce;

    // The ruler whose nodes got the bonus, so that Remove takes it from the same one.
    [XmlIgnore]
    WorldSorcererLord lord;

    public AddNodePowerIncomeMultiplier()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (appliedOnce == false)
        {
            finalBonus = WorldRandomEventManager.GetEventPower(power);
            lord = WorldGlobal.eventManager.currentLord;
            lord.nodeIncomeBonus += (float)finalBonus / 100f;
            WorldGlobal.eventManager.canContinue = true;
            appliedOnce = true;
        }

        yield break;
    }

    public override void Remove(WFCity target)
    {
        if (appliedOnce)
        {
            lord.nodeIncomeBonus -= (float)finalBonus / 100f;
            appliedOnce = false;
        }
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer container = new MultiKeyContainer();
        container.key = "event_" + ToString();
        if (finalBonus < 0)
            container.key += "_negative";
        container.key += "_desc";
        container.args.Add(Mathf.Abs(finalBonus).ToString());
        manager.descriptions.Add(container);
    }

    public override string EffectInfo()
    {
        string key = "event_" + ToString();
        if (finalBonus < 0)
            key += "_negative";
        key += "_desc_applied";

        return string.Format(Localization.instance.Get(key), Mathf.Abs(finalBonus).ToString());
    }

    public override string Save()
    {
        return finalBonus.ToString();
    }

    public override void Load(string[] saveData, WFCity target)
    {
        if (appliedOnce == false && target != null && target.CapturedBy is WorldSorcererLord)
        {
            if (saveData.Length > 0)
            {
                finalBonus = Convert.ToInt32(saveData[0]);
            }
            lord = target.CapturedBy as WorldSorcererLord;
            lord.nodeIncomeBonus += (float)finalBonus / 100f;
            appliedOnce = true;
        }
    }
}
