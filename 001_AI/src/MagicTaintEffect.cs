using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[Serializable]
[DesignerCategory("code")]
public class MagicTaintEffect : SpellEffect
{
  [XmlElement("damageDies")]
  public DamageDie[] damageDies;

  public override IEnumerator CEApply(TacticalSpell originalSpell)
  {
    if (!this.added)
    {
      this.added = true;
      BattleGlobal.me.onSpellCastDelegates += new BattleGlobal.OnSpellCast(this.MagicTaint);
    }
    yield break;
  }

  public override IEnumerator RemoveC(BattleTile targetTile, bool unitDied = false)
  {
    BattleGlobal.me.onSpellCastDelegates -= new BattleGlobal.OnSpellCast(this.MagicTaint);
    yield break;
  }

  public void MagicTaint(TacticalSpell spell)
  {
        SpellResolutionResults resolutionResults = new SpellResolutionResults()
        {
            Successful = true,
            Saved = false,
            Immune = false,
            Resisted = false
        };
        int magicSpellCost = 0;
        if ((UnityEngine.Object)BattleGlobal.abilityCaster != (UnityEngine.Object)null)
        {
            magicSpellCost = spell.GetHeroCastingCost;
            AttackResults damage = D20SpellEngine.CalculateSpellDamage(BattleGlobal.abilityCaster.Stats, SpellManager.DieConverter(this.damageDies, magicSpellCost), resolutionResults);
            BattleGlobal.unitsMenager.StartCoroutine((IEnumerator)BattleGlobal.abilityCaster.SpellDamage(damage));
        }
        else
        {
            magicSpellCost = spell.ModifiedCastingCost;
            List<BattleUnit> factionUnits = BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction, true);
            if (factionUnits.Count == 0)
            return;
            factionUnits.Shuffle<BattleUnit>();
            BattleUnit battleUnit = factionUnits[0];
            AttackResults damage = D20SpellEngine.CalculateSpellDamage(battleUnit.Stats, SpellManager.DieConverter(this.damageDies, magicSpellCost), resolutionResults);
            BattleGlobal.unitsMenager.StartCoroutine((IEnumerator)battleUnit.SpellDamage(damage));
        }
    }

  public override bool AppliedEffectInfo()
  {
    return false;
  }

  public override MultiKeyContainer DefaultEffectInfo()
  {
    this.effectDescription.key = "effectMagicTaint";
    this.effectDescription.args.Clear();
    this.effectDescription.args.Add((object) D20Utils.DiceToString(((IEnumerable<DamageDie>) this.damageDies).ToList<DamageDie>()));
    return this.effectDescription;
  }
}
