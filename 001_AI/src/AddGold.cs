/*
 * Apply rolls the power once per event and pays the event manager's current ruler; appliedOnce
 * makes later cities of the same event skip the payment. Remove only clears the flag for the next
 * event, and the gold stays with the ruler. EventInfo and EffectInfo both describe the last roll
 * kept in finalBonus.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Gives the ruler who meets the event the rolled amount of gold (or takes it, when negative),
/// once per event however many cities it affects.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class AddGold : BaseEventEffect
{
    /// <remarks/>
    public ValueRandomness power;

    /// <summary>
    /// The last rolled amount. Its sign picks the text key, and its absolute value is shown.
    /// </summary>
    [XmlIgnore]
    public int finalBonus;

    [XmlIgnore]
    public bool appliedOnce;

    public AddGold()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (appliedOnce == false)
        {
            finalBonus = WorldRandomEventManager.GetEventPower(power);

            WorldGlobal.eventManager.currentLord.Gold += finalBonus;
            WorldGlobal.eventManager.canContinue = true;

            appliedOnce = true;
        }

        yield break;
    }

    public override void Remove(WFCity target)
    {
        appliedOnce = false;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer container = new MultiKeyContainer();
        container.key = "event_" + ToString();
        // For a roll of -30 the key gets "_negative" before "_desc", and the shown argument is
        // "30".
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
        key += "_desc";

        return string.Format(Localization.instance.Get(key), Mathf.Abs(finalBonus).ToString());
    }
}
