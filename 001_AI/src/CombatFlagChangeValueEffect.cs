using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[Serializable]
[DesignerCategory("code")]
public class CombatFlagChangeValueEffect : SpellEffect
{
  public int flagID;
  public int flagValue;
  public bool resetWhenEnds;
  private bool attacker;

  public CombatFlagChangeValueEffect()
  {
    this.resetWhenEnds = false;
  }

  public override IEnumerator CEApply(TacticalSpell originalSpell)
  {
    if (!this.appliedOnce)
    {
      this.appliedOnce = true;
      BattleGlobal.me.combatFlags[this.flagID] += this.flagValue;
    }
    this.FinishApplying();
    yield break;
  }

  public override IEnumerator RemoveC(BattleTile targetTile, bool unitDied = false)
  {
    if (this.resetWhenEnds && this.appliedOnce)
      BattleGlobal.me.combatFlags[this.flagID] -= this.flagValue;
    yield break;
  }

  public override bool AppliedEffectInfo()
  {
    return false;
  }

  public override MultiKeyContainer DefaultEffectInfo()
  {
    this.effectDescription.args.Clear();
    this.effectDescription.key = "effect" + ((CombatFlagEnum) this.flagID).ToString();
    return this.effectDescription;
  }
}
