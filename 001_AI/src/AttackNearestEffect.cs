/*
 * Takes control of an affected unit for one forced action. Once no unit is attacking or moving,
 * the AI either attacks the nearest enemy or makes a confused move, and then the unit's movement
 * points are set to zero.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AttackNearestEffect : SpellEffect
{
	public bool enemyOnly;
		
	private BattleUnit target;

	public override IEnumerator Apply(BattleTile targetTile)
	{
		if(!added)
		{
			// A fresh application clears the target kept from an earlier use of this instance.
			target = null;
		}
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			AddItself(targetTile.unit);
			appliedOnce = true;
			added = true;
			target = targetTile.unit;
		}
		else if(!added)
		{
			added = false;
		}
		FinishApplying();
		if (added)
		{
			// Polls every 0.1 seconds so that the forced action never starts while another unit is
			// still attacking or moving.
			while (BattleUnitsMenager.someoneIsAttacking || BattleUnitsMenager.someoneIsMoving)
			{
				yield return new WaitForSeconds(0.1f);
			}
			if(enemyOnly)
			{
				yield return BattleGlobal.ai.StartCoroutine(BattleGlobal.ai.AttackNearest(targetTile.unit));
			}
			else
			{
				yield return BattleGlobal.ai.StartCoroutine(BattleGlobal.ai.ConfusedMovement(targetTile.unit));
			}
			target.CurrentMovementPoints = 0;
		}
		yield break;
	}

	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectAttackNearest";
			return true;
		}
		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		return new MultiKeyContainer
		{
			key = "effectAttackNearest"
		};
	}
}
