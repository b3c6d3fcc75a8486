using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Linq;

[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[Serializable]
[DesignerCategory("code")]
public class HolySmiteEffect : SpellEffect
{
  public SpecialAbility affectedAbility;
  [XmlElement("damageDies")]
  public DamageDie[] damageDies;
  [XmlIgnore]
  public DamageDie[] defaultDamageDies = new DamageDie[0];
  [XmlIgnore]
  public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if ((UnityEngine.Object)targetTile.unit != (UnityEngine.Object)null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, this.savedBehaviour))
        {
            if (targetTile.unit.Stats.HasAbility(SpecialAbility.Undead))
            {
                AttackResults damage = D20SpellEngine.CalculateSpellDamage(targetTile.unit.Stats, SpellManager.DieConverter(this.damageDies), targetTile.resolutionResults);
                if (WorldCombatManager.Me.automatic)
                {
                    targetTile.unit.Stats.hitPoints -= damage.totalDamage;
                }
                else
                {
                    WorldCombatManager.Me.StartCoroutine((IEnumerator)targetTile.unit.SpellDamage(damage));
                }
            }
            else
            {
                this.AddItself(targetTile.unit);
                targetTile.unit.Stats.localFlags[21]++;
            }
        }
        this.FinishApplying();
        yield break;
    }

  public override void Remove(BattleTile targetTile, bool unitDied = false)
  {
    if (!((UnityEngine.Object) targetTile.unit != (UnityEngine.Object) null))
      return;
    targetTile.unit.Stats.localFlags[21]--;
  }

  public override bool AppliedEffectInfo()
  {
    this.effectDescription.key = "effectHolySmiteApplied";
    this.effectDescription.args.Clear();
    return true;
  }

  public override MultiKeyContainer DefaultEffectInfo()
  {
    this.effectDescription.key = "effectHolySmite";
    this.effectDescription.args.Clear();
    this.effectDescription.args.Add((object) D20Utils.DiceToString(((IEnumerable<DamageDie>) this.damageDies).ToList<DamageDie>()));
    this.effectDescription.args.Add((object) this.affectedAbility.ToString());
    return this.effectDescription;
  }
}
