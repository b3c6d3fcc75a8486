using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using UnityEngine;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public class WindsofTerrorEffect : SpellEffect {
    private bool attacker;

    public WindsofTerrorEffect() {
    }

    public override IEnumerator CEApply(TacticalSpell originalSpell)
    {
        if (!appliedOnce)
        {
            appliedOnce = true;
            BattleGlobal.me.combatFlags[0]++;
            if (BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction)
            {
                attacker = false;
                BattleTurnControl.defenderFaction.factionFlags[1]++;
            }
            else
            {
                attacker = true;
                BattleTurnControl.attackerFaction.factionFlags[1]++;
            }
        }
        
        FinishApplying();
        yield break;
    }

    public override void Remove(BattleTile targetTile, bool unitDied = false)
    {        
        BattleGlobal.me.combatFlags[0]--;

        if (attacker)
            BattleTurnControl.attackerFaction.factionFlags[1]--;
        else
            BattleTurnControl.defenderFaction.factionFlags[1]--;
    }

    public override bool AppliedEffectInfo()
    {
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectWindsofTerror";
        effectDescription.args.Clear();

        return effectDescription;
    }
}
