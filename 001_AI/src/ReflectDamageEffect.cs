/*
 * Hooks a handler onto the unit's on-hit event so that damage the unit takes may be dealt back to
 * the attacker, and unhooks it again in Remove.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ReflectDamageEffect : SpellEffect
{
	public int SecondaryVisualEffect;

	[System.Xml.Serialization.XmlIgnore]
	public int duration;

	[System.Xml.Serialization.XmlIgnore]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && !added)
		{
			AddItself(targetTile.unit);
			added = true;
			// The added guard keeps this to one subscription; a second += would reflect each hit
			// twice.
			targetTile.unit.onHitEffects += ReflectDamage;
		}
		FinishApplying();
		yield break;
	}

	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		if (added && targetTile.unit != null)
		{
			targetTile.unit.onHitEffects -= ReflectDamage;
		}
	}

	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectReflectDamage";
			return true;
		}
		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		return new MultiKeyContainer
		{
			key = "effectReflectDamage"
		};
	}

	public void ReflectDamage(int totalDamage, BattleUnit defender, BattleUnit attacker)
	{
		// Reflects when the attacker's Reflex save bonus is at most a roll of 1 to 20, since Range
		// excludes its upper bound. For example, a bonus of 5 reflects on rolls 5 through 20 and
		// takes the full damage from the attacker's hit points.
		if (D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, attacker.Stats) <= UnityEngine.Random.Range(1, 21))
		{
			attacker.Stats.hitPoints -= totalDamage;
			attacker.hudText.Add(totalDamage, Color.red, 0.2f);
		}
	}
}
