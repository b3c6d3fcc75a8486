/*
 * Gives a battle unit attack and damage bonuses that follow its remaining health. Once the spell
 * resolves against the unit, Apply hooks VengefulWrath to the unit's squad-count update event.
 * Each call works out how many hpThreshold-percent steps the current hit-point share covers, then
 * adds or takes back basePower per step to match. lastThreshold holds how many steps are currently
 * applied. Remove unhooks the handler and withdraws every applied step.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;

[Serializable, GeneratedCode("xsd", "2.0.50727.3038"), DebuggerStepThrough, DesignerCategory("code")]
public class VengefulWrathEffect : SpellEffect
{
	public int basePower;

	public int hpPower;

	public int hpThreshold;

	[XmlIgnore]
	public Attack addedMeleeAttack;

	[XmlIgnore]
	public Attack addedRangedNormalAttack;

	[XmlIgnore]
	public Attack addedRangedMagicalAttack;

	/// <summary>
	/// Number of steps whose basePower is currently added to the unit's stats. VengefulWrath and
	/// Remove both use it, so each step is added once and withdrawn once.
	/// </summary>
	public int lastThreshold;

	[XmlIgnore]
	public new EffectTargetEnum effectTarget = EffectTargetEnum.unit;

	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && !added && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
		{
			AddItself(targetTile.unit);
			added = true;
			// The first bonuses come with the unit's next squad-count update, not here.
			targetTile.unit.OnUpdateSquadCountCalls += VengefulWrath;
		}
		FinishApplying();
		yield break;
	}

	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		if (added)
		{
			targetTile.unit.OnUpdateSquadCountCalls -= VengefulWrath;
			while (lastThreshold > 0)
			{
				targetTile.unit.Stats.extraDamageBonus -= basePower;
				targetTile.unit.Stats.baseAttackBonus -= basePower;
				lastThreshold--;
			}
		}
	}

	public void VengefulWrath(BattleUnit unit)
	{
		float hpPercentage = unit.Stats.HitPointsPercentage;
		int thresholdsReached;
		// Counts whole hpThreshold-percent steps in the hit-point share. With hpThreshold 25 and a
		// share of 0.6, it passes 0.6 and 0.35, then stops at 0.10, giving 2.
		for (thresholdsReached = 0; hpPercentage > 0f && hpPercentage >= hpThreshold / 100f; hpPercentage -= hpThreshold / 100f, thresholdsReached++)
		{
		}
		if (thresholdsReached == lastThreshold)
		{
			return;
		}
		if (thresholdsReached > lastThreshold)
		{
			while (lastThreshold < thresholdsReached)
			{
				unit.Stats.extraDamageBonus += basePower;
				unit.Stats.baseAttackBonus += basePower;
				lastThreshold++;
			}
			return;
		}
		while (lastThreshold > thresholdsReached)
		{
			unit.Stats.extraDamageBonus -= basePower;
			unit.Stats.baseAttackBonus -= basePower;
			lastThreshold--;
		}
	}

	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectVengefulWrath";
			effectDescription.args.Clear();
			effectDescription.args.Add(Utils.SignAndValue(basePower));
			effectDescription.args.Add(Utils.SignAndValue(basePower));
			effectDescription.args.Add(hpThreshold.ToString());
			return true;
		}
		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectVengefulWrath";
		effectDescription.args.Clear();
		effectDescription.args.Add(Utils.SignAndValue(basePower));
		effectDescription.args.Add(Utils.SignAndValue(basePower));
		effectDescription.args.Add(hpThreshold.ToString());
		return effectDescription;
	}
}
