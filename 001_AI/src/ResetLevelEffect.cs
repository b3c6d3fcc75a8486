using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class ResetLevelEffect : SpellEffect {
	[System.Xml.Serialization.XmlIgnoreAttribute()]
	public int previousLevel;
    public ResetLevelEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour)) {
            float temp = targetTile.unit.Stats.HitPointsPercentage;
            previousLevel = targetTile.unit.Stats.level;
            targetTile.unit.Stats.SetLevel(targetTile.unit.Stats.defaultLevel, false);
            targetTile.unit.Stats.hitPoints = (int)(targetTile.unit.Stats.MaxHitPoints * temp);
            AddItself(targetTile.unit);
            added = true;
        }
        FinishApplying();
        yield break;
    }

    public override void Remove(BattleTile targetTile, bool unitDied = false)
    {
        if (targetTile.unit != null && added) {
            float temp = targetTile.unit.Stats.HitPointsPercentage;
            targetTile.unit.Stats.SetLevel(previousLevel, false);
            targetTile.unit.Stats.hitPoints = (int)(targetTile.unit.Stats.MaxHitPoints * temp);
        }
    }

    public override void AutoApply(BattleTile targetTile) {
        if (targetTile.unit != null && added) {
            float temp = targetTile.unit.Stats.HitPointsPercentage;
            targetTile.unit.Stats.SetLevel(previousLevel, false);
            targetTile.unit.Stats.hitPoints = (int)(targetTile.unit.Stats.MaxHitPoints * temp);
        }
    }

    public override bool AppliedEffectInfo() {
        if (added) {
            effectDescription.key = "effectResetLevel";
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        effectDescription.key = "effectResetLevel";
        return effectDescription;
    }
}
