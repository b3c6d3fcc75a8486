using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class BrainwashEffect : SpellEffect
{
    [XmlIgnore]
    public WorldSorcererLord owner;

    public BrainwashEffect() { }

    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added)
        {            
            lord.AIStats.diplomacyStats[WorldTurnManager.currentFaction as WorldSorcererLord].CurrentState = AIRelationsState.PEACE;
            lord.AIStats.diplomacyStats[WorldTurnManager.currentFaction as WorldSorcererLord].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value = 0;
        }
        FinishApplying();
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        this.effectDescription.key = "effectBrainwash";
        return effectDescription;
    }
}
