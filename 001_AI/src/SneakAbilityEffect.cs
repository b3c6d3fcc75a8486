using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class SneakAbilityEffect : SpellEffect {
	[System.Xml.Serialization.XmlIgnoreAttribute()]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public SneakAbilityEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile) {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added) {
            targetTile.unit.isInvisible = true;
        }
        FinishApplying();
        yield break;
    }
}
