using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.ComponentModel;
using UnityEngine;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[SerializableAttribute()]
[DebuggerStepThroughAttribute()]
[DesignerCategoryAttribute("code")]
public class ManaLeakEffect : SpellEffect
{
    public int power;

    public ManaLeakEffect()
    {
    }
    public override IEnumerator CEApply(TacticalSpell originalSpell)
    {
        foreach (BattleUnit item in BattleUnitsMenager.AllAliveUnits)
        {
            if (item.Stats.remainingMana > power)
                item.Stats.remainingMana-=power;
            else item.Stats.remainingMana = 0;

        }
        if (BattleTurnControl.attackerFaction.IsSorcerer)
        {
            (BattleTurnControl.attackerFaction as WorldSorcererLord).battlemapMana -= power;
            if ((BattleTurnControl.attackerFaction as WorldSorcererLord).battlemapMana < 0)
                (BattleTurnControl.attackerFaction as WorldSorcererLord).battlemapMana = 0;
        }

        if (BattleTurnControl.defenderFaction.IsSorcerer)
        {
            (BattleTurnControl.defenderFaction as WorldSorcererLord).battlemapMana -= power;
            if ((BattleTurnControl.defenderFaction as WorldSorcererLord).battlemapMana < 0)
                (BattleTurnControl.defenderFaction as WorldSorcererLord).battlemapMana = 0;
        }
        FinishApplying();
        yield break;
    }
    public override bool AppliedEffectInfo()
    {
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectManaLeak";
        effectDescription.args.Clear();
        effectDescription.args.Add(power.ToString());
        return effectDescription;
    }
}
