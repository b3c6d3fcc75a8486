using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
public class ArcaneParasiteEffect : SpellEffect
{
    [XmlIgnore]
    public WorldSorcererLord owner;

    public ArcaneParasiteEffect() { }

    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added)
        {
            owner = WorldTurnManager.currentFaction as WorldSorcererLord;
            AddItself(lord);
            owner.arcaneParasiteTargets.Add(lord);
            added = true;
        }
        FinishApplying();
        yield break;
    }

    public override void Remove(WorldSorcererLord lord)
    {
        owner.arcaneParasiteTargets.Remove(lord);
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            this.effectDescription.key = "effectArcaneParasite";
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        this.effectDescription.key = "effectArcaneParasite";
        return effectDescription;
    }


    public override string Save()
    {
        return owner.factionID.ToString();
    }

    public override void Load(WorldSorcererLord targetLord, List<string> saveData)
    {
        owner = WorldTurnManager.Sorcerers.Find(a => a.factionID == Convert.ToInt32(saveData[0]));
        AddItself(targetLord);
        owner.arcaneParasiteTargets.Add(targetLord);
        added = true;
    }
}
