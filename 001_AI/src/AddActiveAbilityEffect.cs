using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class AddActiveAbilityEffect : SpellEffect
{
    public int id;
    [XmlIgnore]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public AddActiveAbilityEffect() { }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (!added && targetTile.unit != null)
        {
            //if there is a target, AND we didnt resist the spell
            if (!targetTile.resolutionResults.Saved || (targetTile.resolutionResults.Saved && this.savedBehaviour == SavingThrowEffect.HalfDamage))
            {
                if (!targetTile.unit.Stats.tacticalAbilities.Contains(this.id))
                {
                    this.AddItself(targetTile.unit);
                    this.added = true;
                    targetTile.unit.Stats.tacticalAbilities.Add(this.id);
                    AddAbility(targetTile.unit.Stats, this.id);
                }
            }
        }
        FinishApplying();
        yield break;
    }

    public override void Remove(BattleTile targetTile, bool unitDied = false)
    {
        if (this.added)
        {
            targetTile.unit.Stats.tacticalAbilities.Remove(this.id);
            TacticalAbility ab = targetTile.unit.Stats.activeTacticalAbilities.Find(a => a.ID == this.id);
            if (ab != null)
                targetTile.unit.Stats.activeTacticalAbilities.Remove(ab);
        }
    }
    public override void Remove(WorldUnitData targetUnit)
    {
        if (this.added)
        {
            targetUnit.stats.tacticalAbilities.Remove(this.id);
            TacticalAbility ab = targetUnit.stats.activeTacticalAbilities.Find(a => a.ID == this.id);
            if (ab != null)
                targetUnit.stats.activeTacticalAbilities.Remove(ab);
        }
    }


    public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
    {
        if (!added && !targetUnit.stats.tacticalAbilities.Contains(id))
        {
            targetUnit.stats.tacticalAbilities.Add(this.id);
            AddAbility(targetUnit.stats, this.id);
            added = true;
            this.AddItself(targetUnit);
        }
        yield break;
    }

    public override string Save()
    {
        return id.ToString();
    }

    public override void Load(WorldUnitData targetUnit, List<string> saveData)
    {
        id = Convert.ToInt32(saveData[0]);
        this.added = true;
        targetUnit.stats.activeTacticalAbilities.Add(SpellManager.tacticalAbilities[id].Clone());
        this.AddItself(targetUnit);
    }

    public void AddAbility(D20Stats target, int id)
    {
        if (target.activeTacticalAbilities.Where(a => a.ID == id).Count() == 0)
        {
            target.activeTacticalAbilities.Add(SpellManager.tacticalAbilities[id].Clone());
        }
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            this.effectDescription.key = "effectAddAbility";
            this.effectDescription.args.Clear();
            effectDescription.args.Add(SpellManager.tacticalAbilities[id].name);
            return true;
        }
        return false;
    }
    public override MultiKeyContainer DefaultEffectInfo()
    {
        this.effectDescription.key = "effectAddAbility";
        this.effectDescription.args.Clear();
        effectDescription.args.Add(SpellManager.tacticalAbilities[id].name);
        return effectDescription;
    }

}
