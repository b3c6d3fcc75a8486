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
public class ElementalReflectDamageEffect : SpellEffect
{
    public DamageType dmgType;
    public float reflectionAmount;
    
    [XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
    
    public ElementalReflectDamageEffect()
    {
    }
    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null && !added)
        {
            AddItself(targetTile.unit);
            added = true;
            targetTile.unit.onHitEffects += ReflectDamage;
        }
        FinishApplying();
        yield break;
    }
    public override void Remove(BattleTile targetTile, bool unitDied = false)
    {
        if (applied && targetTile.unit != null)
        {
            targetTile.unit.onHitEffects -= ReflectDamage;
        }
    }
    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectElementalReflectDamage";
            effectDescription.args.Clear();
            effectDescription.args.Add((reflectionAmount * 100).ToString());
            effectDescription.args.Add(Localization.Localize(dmgType.ToString()));
            return true;
        }
        return false;
    }
    public override MultiKeyContainer DefaultEffectInfo()
    {
        MultiKeyContainer returnContainer = new MultiKeyContainer();
        returnContainer.key = "effectElementalReflectDamage";
        returnContainer.args.Clear();
        returnContainer.args.Add((reflectionAmount * 100).ToString());
        returnContainer.args.Add(Localization.Localize(dmgType.ToString()));
        return returnContainer;
    }
    public void ReflectDamage(int totalDamage, BattleUnit defender, BattleUnit attacker)
    {
        float amount = reflectionAmount;
        if (attacker.Stats.HasDamageImmunity(dmgType))
        {
            amount = 0;
            return;
        }
        float tmpVul = 0;
        if (attacker.Stats.GetDamageVulnerability(dmgType, out tmpVul))
        {
            amount += tmpVul;
        }
        float amountToApply = totalDamage * amount;
        int tmpRes1 = 0, tmpRes2 = 0;
        if (attacker.Stats.GetDamageResistance(dmgType, out tmpRes1, out tmpRes2))
        {
            amountToApply -= tmpRes1;
        }
        if (amountToApply > 0)
        {
            attacker.Stats.hitPoints -= (int)amountToApply;
        }
        attacker.hudText.Add((int)amountToApply, Color.red, 0.2f);
    }
}
