using System;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Collections;
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class DamageMultiplierEffect : SpellEffect
{
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
	public dealtOrReceived target;
	public float value;
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !appliedOnce)
		{
			AddItself(targetTile.unit);
			if (target == dealtOrReceived.dealt)
			{
				targetTile.unit.attackModifier += value;
			}
			else
			{
				targetTile.unit.defenseModifier += value;
			}
			appliedOnce = true;
			added = true;
		}
		else
		{
			added = false;
			appliedOnce = false;
		}
		FinishApplying();
		yield break;
	}
	public override void AutoApply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !appliedOnce)
		{
			AddItself(targetTile.unit);
			if (target == dealtOrReceived.dealt)
			{
				targetTile.unit.attackModifier += value;
			}
			else
			{
				targetTile.unit.defenseModifier += value;
			}
			appliedOnce = true;
			added = true;
		}
		else
		{
			added = false;
			appliedOnce = false;
		}
	}
	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		if (target == dealtOrReceived.dealt)
		{
			targetTile.unit.attackModifier -= value;
		}
		else
		{
			targetTile.unit.defenseModifier -= value;
		}
		SpellManager.effectsToRemove.Add(this);
	}
	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.args.Clear();
			effectDescription.key = "effectDamageMultiplier" + target;
			effectDescription.args.Add(" x" + value);
			return true;
		}
		return false;
	}
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectDamageMultiplier" + target;
		effectDescription.args.Add(" x" + value);
		return effectDescription;
	}
}
