using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
public class RegenerationEffect : SpellEffect
{
    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
        {
            applied = true;
            added = true;
            target = targetTile.unit.Stats;
            AddItself(targetTile.unit);
        }
        else if (added)
        {
            Regeneration();
        }
        FinishApplying();
        yield break;
    }

    public override void AutoApply(BattleTile targetTile)
    {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
        {
            applied = true;
            added = true;
            target = targetTile.unit.Stats;
            AddItself(targetTile.unit);
            return;
        }
        if (added)
        {
            Regeneration();
        }
    }

    public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
    {
        if (SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour) && !added)
        {
            applied = true;
            added = true;
            target = targetUnit.stats;
            AddItself(targetUnit);
        }
        else if (added)
        {
            Regeneration();
        }
        FinishApplying();
        yield break;
    }

    public void Regeneration()
    {
        if (target.HasAbility(SpecialAbility.Undead) || target.HasAbility(SpecialAbility.Construct))
        {
            return;
        }
        int num = (int)(target.MaxHitPointsPerFigure * (power / 100f));
        if (num < 1)
        {
            num = 1;
        }
        if (target.hitPoints + num > target.MaxHitPoints)
        {
            target.hitPoints = target.MaxHitPoints;
        }
        else
        {
            target.hitPoints += num;
        }
        if (BattleGlobal.isBattleNow)
        {
            target.RefreshFigureCount();
        }
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            if (target.HasAbility(SpecialAbility.Undead) || target.HasAbility(SpecialAbility.Construct))
            {
                effectDescription.key = "effectRegenerationBad";
                effectDescription.args.Clear();
            }
            else
            {
                effectDescription.key = "effectRegeneration_applied";
                effectDescription.args.Clear();
                effectDescription.args.Add(power.ToString());
                int num = (int)(target.MaxHitPointsPerFigure * (power / 100f));
                if (num < 1)
                {
                    num = 1;
                }
                effectDescription.args.Add(num.ToString());
            }
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectRegeneration";
        effectDescription.args.Clear();
        effectDescription.args.Add(power.ToString());
        return effectDescription;
    }

    public int power;

    public D20Stats target;

    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
}
