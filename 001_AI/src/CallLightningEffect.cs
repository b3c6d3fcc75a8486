using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.ComponentModel;
using UnityEngine;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[SerializableAttribute()]
[DebuggerStepThroughAttribute()]
[DesignerCategoryAttribute("code")]
public class CallLightningEffect : SpellEffect
{
    [XmlElementAttribute("damageDies")]
    public DamageDie[] damageDies;

    public CallLightningEffect()
    {
    }
    public override IEnumerator CEApply(TacticalSpell originalSpell)
    {
        BattleUnit target = BattleUnitsMenager.AllAliveUnits[UnityEngine.Random.Range( 0, BattleUnitsMenager.AllAliveUnits.Count)];
        SpellResolutionInformation spellInformation = originalSpell.PrepareSpellInformation();
        SpellResolutionResults resolutionResults = D20SpellEngine.ResolveSpell(target.Stats, spellInformation);

        BattleGlobal.unitsMenager.StartCoroutine(SpellManager.ApplyVisual(originalSpell.spellVisualType, target.position.tiles[0], originalSpell, false, 0, false));
        if (SpellManager.CheckResolution(target, resolutionResults, savedBehaviour))
        {
            AttackResults newDmg = D20SpellEngine.CalculateSpellDamage(target.Stats, SpellManager.DieConverter(damageDies), resolutionResults);
            BattleGlobal.unitsMenager.StartCoroutine(target.SpellDamage(newDmg));
        }
        yield break;
    }

    public override bool AppliedEffectInfo()
    {
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectCallLightning";
        effectDescription.args.Clear();
        effectDescription.args.Add(DiceToString(damageDies.ToList<DamageDie>()));
        return effectDescription;
    }

    public string DiceToString(List<DamageDie> diceList)
    {
        string final = string.Empty;
        foreach (DamageDie die in diceList)
        {
            final += die.count.ToString() + "d" + die.dieType.ToString() + " " + Localization.Localize(die.damageType.ToString()) + " ";
        }
        return final;
    }
}
