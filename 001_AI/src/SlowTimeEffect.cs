using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[Serializable]
[DesignerCategory("code")]
public class SlowTimeEffect : SpellEffect
{
  private bool attacker;

  public override IEnumerator CEApply(TacticalSpell originalSpell)
  {
    if (!this.appliedOnce)
    {
      this.appliedOnce = true;
      if ((object) BattleTurnControl.currentFaction == (object) BattleTurnControl.attackerFaction)
      {
        this.attacker = true;
        BattleTurnControl.defenderFaction.factionFlags[2]++;
      }
      else
      {
        this.attacker = false;
        BattleTurnControl.attackerFaction.factionFlags[2]++;
      }
    }
    this.FinishApplying();
    yield break;
  }

  public override void Remove(BattleTile targetTile, bool unitDied = false)
  {
    if (this.attacker)
      BattleTurnControl.defenderFaction.factionFlags[2]--;
    else
      BattleTurnControl.attackerFaction.factionFlags[2]--;
  }

  public override bool AppliedEffectInfo()
  {
    return false;
  }

  public override MultiKeyContainer DefaultEffectInfo()
  {
    this.effectDescription.key = "effectSlowTime";
    this.effectDescription.args.Clear();
    return this.effectDescription;
  }

  public SlowTimeEffect()
  {
  }
}
