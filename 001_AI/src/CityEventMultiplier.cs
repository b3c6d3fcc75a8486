using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Raises (or lowers) one value of each affected city by the rolled power while the event lasts;
/// each event effect that does so changes its own value (most take the power in percent).
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public abstract class CityEventMultiplier : BaseEventEffect
{
    /// <remarks/>
    public ValueRandomness power;

    [XmlIgnore]
    public int finalBonus;

    // What each city received, so that Remove takes back exactly that.
    [XmlIgnore]
    Dictionary<WFCity, int> applied = new Dictionary<WFCity, int>();

    /// <summary>Changes the city's value by the power given, in percent (negative to take it back).</summary>
    protected abstract void Change(WFCity target, int power);

    public override IEnumerator Apply(WFCity target)
    {
        finalBonus = WorldRandomEventManager.GetEventPower(power);
        AddTo(target, finalBonus);
        WorldGlobal.eventManager.canContinue = true;
        yield break;
    }

    void AddTo(WFCity target, int value)
    {
        int previous;
        if (applied.TryGetValue(target, out previous))
        {
            Change(target, -previous);
        }
        Change(target, value);
        applied[target] = value;
    }

    public override void Remove(WFCity target)
    {
        int value;
        if (applied.TryGetValue(target, out value))
        {
            Change(target, -value);
            applied.Remove(target);
        }
        WorldGlobal.eventManager.canContinue = true;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        if (ev == null)
        {
            ev = WorldGlobal.eventManager.currentEvent;
        }

        string key = "event_" + ToString();

        if (finalBonus < 0)
            key += "_negative";

        if (ev.affectedCities.Count > 1)
            key += "_all";

        key += "_desc";
        MultiKeyContainer container = new MultiKeyContainer();
        container.key = key;
        container.args.Add(Mathf.Abs(finalBonus).ToString());

        if (ev.affectedCities.Count == 1)
        {
            container.args.Add(ev.affectedCities[0].name);
        }

        manager.descriptions.Add(container);
    }

    public override string EffectInfo()
    {
        string key = "event_" + ToString();

        if (finalBonus < 0)
            key += "_negative";

        if (WorldGlobal.eventManager.currentEvent.affectedCities.Count > 1)
            key += "_all_desc";
        else
            key += "_desc_applied";

        return string.Format(Localization.instance.Get(key), Mathf.Abs(finalBonus).ToString());
    }

    public override string Save()
    {
        return finalBonus.ToString();
    }

    public override void Load(string[] saveData, WFCity target)
    {
        if (saveData.Length > 0)
        {
            finalBonus = Convert.ToInt32(saveData[0]);
        }
        AddTo(target, finalBonus);
    }
}
