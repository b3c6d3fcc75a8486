using System;
using System.Collections;

/// <summary>
/// An effect that the event only tells of: it changes nothing itself (what it stands for is done
/// by the event's other effects, or by the story) and shows the text under the localization key
/// "event_" + description + "_desc".
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class OtherEffect : BaseEventEffect
{
    /// <summary>The name in the localization key of the text.</summary>
    public string description;

    public OtherEffect()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {
        WorldGlobal.eventManager.canContinue = true;
        yield break;
    }

    public override IEnumerator GlobalApply()
    {
        WorldGlobal.eventManager.canContinue = true;
        yield break;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer container = new MultiKeyContainer();
        container.key = "event_" + description + "_desc";
        manager.descriptions.Add(container);
    }

    public override string EffectInfo()
    {
        return Localization.Localize("event_" + description + "_desc");
    }
}
