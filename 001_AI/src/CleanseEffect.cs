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
public class CleanseEffect : SpellEffect {

    [XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public CleanseEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {

        if (targetTile.unit != null)
        {
            for (int i = targetTile.unit.currentStrategicSpells.Count - 1; i >= 0; i--)
            {
                if (targetTile.unit.currentStrategicSpells[i].character >= 0 || targetTile.unit.currentStrategicSpells[i].isDisabled)
                    continue;

                targetTile.unit.currentStrategicSpells[i].DisableSpell();
            }
            for (int i = targetTile.unit.currentTacticalSpells.Count - 1; i >= 0; i--)
            {
                if (targetTile.unit.currentTacticalSpells[i].character >= 0)
                    continue;
                
                targetTile.unit.currentTacticalSpells[i].RemoveSpell(targetTile);
                targetTile.unit.currentTacticalSpells.RemoveAt(i);
            }
        }
        FinishApplying();

        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectCleanse";
        effectDescription.args.Clear();

        return effectDescription;
    }
}
