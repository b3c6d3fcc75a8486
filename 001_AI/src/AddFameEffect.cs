using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[DesignerCategory("code")]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class AddFameEffect : SpellEffect
{
    public int power;

    public AddFameEffect() { }


    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added)
        {
            added = true;
            AddItself(lord);
            lord.fameBonus += power;
        }        
        FinishApplying();
        yield break;
    }

    public override void Remove(WorldSorcererLord lord) {
        if (added)
            lord.fameBonus -= power; 
    }


    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            this.effectDescription.key = "effectAddFame";
            this.effectDescription.args.Clear();
            effectDescription.args.Add(Utils.SignAndValue(power));
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        this.effectDescription.key = "effectAddFame";
        this.effectDescription.args.Clear();
        effectDescription.args.Add(Utils.SignAndValue(power));
        return effectDescription;
    }

    public override void Load(WorldSorcererLord targetLord, List<string> saveData) 
    {
        AddItself(targetLord);
        targetLord.fameBonus += power;
        added = true;
    }
}
