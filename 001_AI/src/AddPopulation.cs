using System;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Adds to each affected city the rolled power, in percent of its current population (a negative
/// power takes people away). The change stays when the event ends.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddPopulation : BaseEventEffect
{
    /// <remarks/>
    public ValueRandomness power;

    /// <summary>People added to the last city, negative when taken away.</summary>
    [XmlIgnore]
    public int finalBonus;

    public AddPopulation()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {
        finalBonus = WorldRandomEventManager.GetEventPower(power);
        finalBonus = (int)(target.currentPopulation * (finalBonus / 100f));
        target.CurrentPopulation += finalBonus;
        WorldGlobal.eventManager.canContinue = true;
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        if (ev == null)
        {
            ev = WorldGlobal.eventManager.currentEvent;
        }
        MultiKeyContainer container = new MultiKeyContainer();
        if (finalBonus >= 0)
        {
            container.key = "event_AddPopulation_desc_pos";
        }
        else
        {
            container.key = "event_AddPopulation_desc_neg";
        }
        if (ev.affectedCities.Count > 1)
        {
            container.key += "_all";
        }
        container.args.Add(Mathf.Abs(finalBonus).ToString());

        if (ev.affectedCities.Count == 1)
        {
            container.args.Add(ev.affectedCities[0].name);
        }
        manager.descriptions.Add(container);
    }

    public override string EffectInfo()
    {
        string key = finalBonus >= 0 ? "event_AddPopulation_desc_pos" : "event_AddPopulation_desc_neg";
        if (WorldGlobal.eventManager.currentEvent.affectedCities.Count > 1)
        {
            key += "_all";
        }
        return string.Format(Localization.instance.Get(key), Mathf.Abs(finalBonus).ToString(), string.Empty);
    }
}
