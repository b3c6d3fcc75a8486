using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
public class ScryingEffect : SpellEffect
{
    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!resResults.Resisted && !added)
        {
            added = true;
            AddItself(city);
            city.interactionType = FeatureInteractionType.AnyPlayerInteraction;
            lord = (WorldTurnManager.currentFaction as WorldSorcererLord);
            city.lordsWithScrying.Add(lord);
        }
        yield break;
    }

    public override void Remove(WFCity target)
    {
        target.lordsWithScrying.Remove(lord);
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectScrying";
        effectDescription.args.Clear();
        return effectDescription;
    }

    public override bool AppliedEffectInfo()
    {
        effectDescription.key = "effectScrying";
        effectDescription.args.Clear();
        return true;
    }

    public override string Save()
    {
        return lord.factionID.ToString();
    }

    public override void Load(WFCity targetCity, List<string> saveData)
    {
        lord = WorldTurnManager.Sorcerers.Find((WorldSorcererLord a) => a.factionID == Convert.ToInt32(saveData[0]));
        if (lord != null)
        {
            targetCity.lordsWithScrying.Add(lord);
            targetCity.interactionType = FeatureInteractionType.AnyPlayerInteraction;
            AddItself(targetCity);
            added = true;
        }
    }

    [XmlIgnore]
    private WorldSorcererLord lord;
}
