/*
 * Makes a unit that passes the resolution check attack itself once, as a separate coroutine on the
 * units manager.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AttackItselfEffect : SpellEffect
{
	[System.Xml.Serialization.XmlIgnore]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (!added && targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
		{
			added = true;
			// Raises movement points by melee attack points times 1000 before the attack starts;
			// for example, 2 attack points add 2000.
			targetTile.unit.CurrentMovementPoints += targetTile.unit.Stats.meleeAttackPoints * 1000;
			BattleGlobal.unitsMenager.StartCoroutine(targetTile.unit.Attack(targetTile.unit));
		}
		FinishApplying();
		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectAttackItsel";
		effectDescription.args.Clear();
		return effectDescription;
	}
}
