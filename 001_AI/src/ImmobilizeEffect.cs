using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Collections;
using UnityEngine;
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class ImmobilizeEffect : SpellEffect
{
	[XmlIgnore]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			added = true;
			AddItself(targetTile.unit);
			targetTile.unit.CurrentMovementPoints = Mathf.Min(targetTile.unit.CurrentMovementPoints, 0);
			targetTile.unit.Stats.movementPointsFlatValue.Add(0);
			targetTile.unit.Stats.localFlags[3]++;
		}
		FinishApplying();
		yield break;
	}
	public override void AutoApply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			added = true;
			AddItself(targetTile.unit);
			targetTile.unit.CurrentMovementPoints = Mathf.Min(targetTile.unit.CurrentMovementPoints, 0);
			targetTile.unit.Stats.movementPointsFlatValue.Add(0);
			targetTile.unit.Stats.localFlags[3]++;
		}
	}
	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		if (added)
		{
			targetTile.unit.Stats.movementPointsFlatValue.Remove(0);
			targetTile.unit.Stats.localFlags[3]--;
		}
	}
	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectImmobilize";
			return true;
		}
		return false;
	}
	public override MultiKeyContainer DefaultEffectInfo()
	{
		return new MultiKeyContainer
		{
			key = "effectImmobilize"
		};
	}
}
