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
public class BasicUnitForPoulationEffect : SpellEffect
{
    public int sacrifice;

    public BasicUnitForPoulationEffect() { }

    public override IEnumerator Apply(WFCity targetCity, SpellResolutionResults resResults)
    {
        if (!added && targetCity.CurrentPopulation >= sacrifice)
		{
			if (targetCity.tile.army != null && targetCity.tile.army.units.Count == 16)
			{
                FinishApplying();
                yield break;
			}
			RaceParams rp = Constants.GetRaceParam(targetCity.race);
            Singleton<WorldArmyManager>.Me.CreateUnit(rp.garnisonUnit, targetCity.tile, targetCity.CapturedBy, false, -1, AIArmyType.EMPTY, true);
			targetCity.CurrentPopulation -= sacrifice;
        }
        FinishApplying();
        yield break;
    }
   
    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            this.effectDescription.key = "effectBasicUnitForPoulation";
            this.effectDescription.args.Clear();
            effectDescription.args.Add(this.sacrifice.ToString());
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        this.effectDescription.key = "effectBasicUnitForPoulation";
        this.effectDescription.args.Clear();
        effectDescription.args.Add(this.sacrifice.ToString());
        return effectDescription;
    }

    public override string Save()
    {
        string next = string.Empty;

        next += sacrifice.ToString();
        return next;
    }

    public override void Load(WorldSorcererLord targetLord, List<string> saveData)
    {
        AddItself(targetLord);
        sacrifice = Convert.ToInt32(saveData[0]);
        added = true;
    }
}
