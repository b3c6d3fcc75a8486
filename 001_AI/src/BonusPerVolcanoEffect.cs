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
public class BonusPerVolcanoEffect : SpellEffect
{
    public CityResourceBonusEnum targetBonus;
    public int power;

    public BonusPerVolcanoEffect() { }

    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!resResults.Resisted && !added)
        {
            
            AddItself(city);
            added = true;
        }
        FinishApplying();
        yield break;
    }

    public override void CityResourceBonus(WFCity city)
    {
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        this.effectDescription.key = "effectFalseSpell";
        this.effectDescription.args.Clear();
        return effectDescription;
    }
}
