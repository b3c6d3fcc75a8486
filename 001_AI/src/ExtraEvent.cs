using System;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Leads to a further event: the event named eventName becomes the next event of the ruler who
/// meets this one, and so happens at the start of that ruler's next turn. Once per event however
/// many cities it affects.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class ExtraEvent : BaseEventEffect
{
    /// <summary>Name of the event that follows (BaseRandomEvent.name).</summary>
    public string eventName;

    [XmlIgnore]
    public bool appliedOnce;

    [XmlIgnore]
    public BaseRandomEvent followingEvent;

    public ExtraEvent()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (appliedOnce == false)
        {
            appliedOnce = true;
            followingEvent = WorldGlobal.eventManager.possibleEvents.Find(a => a.name == eventName);
            if (followingEvent == null)
            {
                Debug.LogError("ExtraEvent: no event named " + eventName);
            }
            else
            {
                followingEvent.GetEventDuration();
                WorldGlobal.eventManager.currentLord.nextEvent = followingEvent;
            }
            WorldGlobal.eventManager.canContinue = true;
        }
        yield break;
    }

    public override void Remove(WFCity target)
    {
        appliedOnce = false;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        if (followingEvent == null)
            return;

        MultiKeyContainer container = new MultiKeyContainer();
        container.key = "event_" + ToString() + "_desc";
        container.args.Add(Localization.Localize("event" + followingEvent.name));
        manager.descriptions.Add(container);
    }
}
