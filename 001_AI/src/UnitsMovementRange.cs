using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Every unit in the armies of the ruler who meets the event moves the rolled number of points
/// further (or shorter, when negative) while the event lasts. Applied once per event however many
/// cities it affects.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class UnitsMovementRange : BaseEventEffect
{
    /// <remarks/>
    public ValueRandomness power;

    [XmlIgnore]
    public int finalBonus;

    [XmlIgnore]
    public bool appliedOnce;

    // The units that got the change, so that Remove takes it back from the same ones.
    [XmlIgnore]
    List<WorldUnitData> changedUnits = new List<WorldUnitData>();

    public UnitsMovementRange()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (appliedOnce == false)
        {
            appliedOnce = true;
            finalBonus = WorldRandomEventManager.GetEventPower(power);
            ChangeUnits(WorldGlobal.eventManager.currentLord);
            WorldGlobal.eventManager.canContinue = true;
        }
        yield break;
    }

    void ChangeUnits(WorldFaction faction)
    {
        changedUnits.Clear();
        foreach (WorldArmyData army in faction.armies)
        {
            foreach (WorldUnitData unit in army.units)
            {
                unit.stats.movementPointModifier += finalBonus;
                changedUnits.Add(unit);
            }
        }
    }

    public override void Remove(WFCity target)
    {
        if (appliedOnce)
        {
            foreach (WorldUnitData unit in changedUnits)
            {
                unit.stats.movementPointModifier -= finalBonus;
            }
            changedUnits.Clear();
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
        if (appliedOnce == false && target != null)
        {
            appliedOnce = true;
            if (saveData.Length > 0)
            {
                finalBonus = Convert.ToInt32(saveData[0]);
            }
            ChangeUnits(target.CapturedBy);
        }
    }
}
