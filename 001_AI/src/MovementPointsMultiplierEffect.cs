using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using UnityEngine;
using System.Collections;
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class MovementPointsMultiplierEffect : SpellEffect
{
	[XmlIgnore]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
	public float power;
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			AddItself(targetTile.unit);
			targetTile.unit.Stats.statsModificationsIndicator[6]--;
			added = true;
			if (power < 1f)
			{
				targetTile.unit.Stats.movementPointsMultiplier -= power;
			}
			else
			{
				targetTile.unit.Stats.movementPointsMultiplier += power;
			}
			int currentMovementPoints = targetTile.unit.CurrentMovementPoints;
			targetTile.unit.CurrentMovementPoints = (int)(targetTile.unit.CurrentMovementPoints * targetTile.unit.Stats.movementPointsMultiplier);
			if (currentMovementPoints <= 1000 && targetTile.unit.CurrentMovementPoints == 0)
			{
				targetTile.unit.CurrentMovementPoints = currentMovementPoints;
			}
		}
		FinishApplying();
		yield break;
	}
	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		if (added && targetTile.unit != null)
		{
			targetTile.unit.Stats.statsModificationsIndicator[6]++;
			if (power < 1f)
			{
				targetTile.unit.Stats.movementPointsMultiplier += power;
			}
			else
			{
				targetTile.unit.Stats.movementPointsMultiplier -= power;
			}
			added = false;
		}
	}
	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
	{
		if (!added && SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour) && !added)
		{
			added = true;
			int spentPoints = targetUnit.ModifiedMovementPoints * 1000 - targetUnit.currentMovementPoints;
			targetUnit.stats.movementPointsMultiplier += power;
			int modifiedPoints = targetUnit.ModifiedMovementPoints * 1000;
			targetUnit.currentMovementPoints = modifiedPoints - spentPoints;
		}
		FinishApplying();
		yield break;
	}
	public override void Remove(WorldUnitData targetUnit)
	{
		targetUnit.stats.movementPointsMultiplier -= power;
	}
	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectMovementMultiplier";
			effectDescription.args.Add(power.ToString());
			return true;
		}
		return false;
	}
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectMovementMultiplier";
		effectDescription.args.Add(power.ToString());
		return effectDescription;
	}
}
