using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class ShacklesofIceEffect : SpellEffect
{
    public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
    {
        if (SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour))
        {
            if (!added)
            {
                added = true;
                AddItself(targetUnit);
            }
            targetUnit.currentMovementPoints = 0;
        }
        else if (added)
        {
            targetUnit.defaultStrategicSpells.Find((StrategicSpell a) => a.effects.Contains(this)).killMe = true;
        }
        yield break;
    }

    public override bool AppliedEffectInfo()
    {
        effectDescription.key = "effectShacklesofIce";
        effectDescription.args.Clear();
        return true;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectShacklesofIce";
        effectDescription.args.Clear();
        return effectDescription;
    }

    public override void Load(WorldUnitData targetUnit, List<string> saveData)
    {
        AddItself(targetUnit);
        added = true;
        targetUnit.currentMovementPoints = 0;
    }
}
