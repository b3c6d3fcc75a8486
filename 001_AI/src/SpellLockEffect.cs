using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
[DesignerCategory("code")]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class SpellLockEffect : SpellEffect
{
    public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults res)
    {
        if (SpellManager.CheckResolution(targetUnit, res, savedBehaviour) && !added)
        {
            targetUnit.stats.localFlags[23]++;
            added = true;
            AddItself(targetUnit);
        }
        FinishApplying();
        yield break;
    }

    public override void Remove(WorldUnitData targetUnit)
    {
        if (added)
        {
            targetUnit.stats.localFlags[23]--;
        }
    }

    public override void Remove(BattleTile targetTile, bool unitDied = false)
    {
        if (added)
        {
            targetTile.unit.Stats.localFlags[23]--;
        }
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectSPELL_LOCK";
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectsSPELL_LOCK";
        return effectDescription;
    }

    public override void Load(WorldUnitData targetUnit, List<string> saveData)
    {
        added = true;
        AddItself(targetUnit);
        targetUnit.stats.localFlags[23]++;
    }
}
