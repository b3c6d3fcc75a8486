using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public class MakeInvisibleEffect : SpellEffect {

    [XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public MakeInvisibleEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (!added && targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
        {
            added = true;
            targetTile.unit.isInvisible = true;
        }
        FinishApplying();

        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectMakeInvisible";
        effectDescription.args.Clear();

        return effectDescription;
    }
}
