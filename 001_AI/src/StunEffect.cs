using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class StunEffect : SpellEffect {
	[System.Xml.Serialization.XmlIgnoreAttribute()]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public StunEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile) {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added) {
            added = true;
            AddItself(targetTile.unit);
            targetTile.unit.Stats.localFlags[5]++;
            targetTile.unit.CurrentMovementPoints = 0;
        }
        FinishApplying();
        yield break;
    }

    public override void AutoApply(BattleTile targetTile) {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added) {
            added = true;
            AddItself(targetTile.unit);
            targetTile.unit.Stats.localFlags[5]++;
        }
    }

    public override void Remove(BattleTile targetTile, bool unitDied = false) {
        if (added) {
            targetTile.unit.Stats.localFlags[5]--;
        }
    }

    public override bool AppliedEffectInfo() {
        if (added) {
            effectDescription.key = "effectStun";
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        return new MultiKeyContainer() {
            key = "effectStun"
        };
    }
}
