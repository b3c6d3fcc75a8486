using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[DesignerCategory("code")]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class AddDeathGazeEffect : SpellEffect
{
    public int dcBonus;
    [XmlIgnore]
    public Attack addedAttack;

    public AddDeathGazeEffect() { }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null && !this.added)
        {
            this.addedAttack = new Attack();
            addedAttack.gazeType = GazeAttackType.Death;
            addedAttack.attackType = AttackType.MeleeGaze;
            addedAttack.gazePoisonLevel = dcBonus;
            addedAttack.diceList = new List<DamageDie>();

            targetTile.unit.Stats.attacks.Add(addedAttack);
            this.AddItself(targetTile.unit);
            this.added = true;
        }
        FinishApplying();
        yield break;
    }

    public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
    {
        if (!added)
        {
            this.addedAttack = new Attack();
            addedAttack.gazeType = GazeAttackType.Death;
            addedAttack.attackType = AttackType.MeleeGaze;
            addedAttack.gazePoisonLevel = dcBonus;
            addedAttack.diceList = new List<DamageDie>();

            targetUnit.stats.attacks.Add(addedAttack);
            this.AddItself(targetUnit);
            this.added = true;
        }

        FinishApplying();
        yield break;
    }

    public override void Remove(BattleTile targetTile, bool unitDied = false)
    {
        targetTile.unit.Stats.attacks.Remove(this.addedAttack);
    }

    public override void Remove(WorldUnitData targetUnit)
    {
        targetUnit.stats.attacks.Remove(this.addedAttack);
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            this.effectDescription.key = "effectDeathGaze";
            this.effectDescription.args.Clear();
            this.effectDescription.args.Add(this.dcBonus.ToString());
            return true;
        }
        return false;
    }
    public override MultiKeyContainer DefaultEffectInfo()
    {
        this.effectDescription.key = "effectDeathGaze";
        this.effectDescription.args.Clear();
        this.effectDescription.args.Add(this.dcBonus.ToString());
        return effectDescription;
    }

    public override void Load(WorldUnitData targetUnit, List<string> saveData)
    {
        this.addedAttack = new Attack();
        addedAttack.gazeType = GazeAttackType.Death;
        addedAttack.attackType = AttackType.MeleeGaze;
        addedAttack.gazePoisonLevel = dcBonus;
        addedAttack.diceList = new List<DamageDie>();

        targetUnit.stats.attacks.Add(addedAttack);
        this.AddItself(targetUnit);
        this.added = true;
    }



}
