using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
public class CombatMovementPenaltyEffect : SpellEffect
{
  public int power;
  [XmlIgnore]
  public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

  public override IEnumerator Apply(BattleTile targetTile)
  {
    if (!this.added)
    {
      this.AddItself(targetTile);
      this.added = true;
      targetTile.additionalPenalty += (uint) this.power;
    }
    this.FinishApplying();
    yield break;
  }

  public override void Remove(BattleTile targetTile, bool unitDied = false)
  {
    targetTile.additionalPenalty -= (uint) this.power;
  }

  public override MultiKeyContainer DefaultEffectInfo()
  {
    this.effectDescription.key = "effectCombatDistancePenalty";
    this.effectDescription.args.Clear();
    this.effectDescription.args.Add((object) ((this.power + 1000) / 1000).ToString());
    return this.effectDescription;
  }

  public CombatMovementPenaltyEffect()
  {
  }
}
