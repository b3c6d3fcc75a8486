using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using UnityEngine;

[DebuggerStepThrough()]
[DesignerCategory("code")]
[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class ConfusionEffect: SpellEffect
{
	public int SecondaryVisualEffect;
	
	[XmlIgnoreAttribute()]
	public int randomRoll;
	[XmlIgnoreAttribute()]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
	
	public ConfusionEffect()
	{
		
	}
	
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !appliedOnce)
		{
			AddItself(targetTile.unit);
			appliedOnce = true;
			added = true;
			BattleGlobal.combatLog.LogNewUnitEffect(" confused", targetTile);
		}
		else
		{
			appliedOnce = true;
			added = false;
		}
		FinishApplying();
		#region Confusion logic
		if (appliedOnce && added)
		{
			randomRoll = UnityEngine.Random.Range(0, 100);
			BattleGlobal.combatLog.LogNewUnitEffect(" confused", targetTile);
			if (randomRoll >= 21 && randomRoll <= 50)
			{
				BattleGlobal.combatLog.LogNewUnitEffect(" dazed", targetTile);
				targetTile.unit.CurrentMovementPoints = 0;
			}
			if (randomRoll >= 51 && randomRoll <= 70)
			{
				BattleGlobal.combatLog.LogNewUnitEffect(" fleeing", targetTile);
				BattleGlobal.ai.StartCoroutine(BattleGlobal.ai.Flee(targetTile.unit));
			}
			if (randomRoll >= 71)
			{
				BattleGlobal.combatLog.LogNewUnitEffect(" attacking blindly", targetTile);
				BattleGlobal.ai.StartCoroutine(BattleGlobal.ai.ConfusedMovement(targetTile.unit));	
			}
			targetTile.unit.CurrentMovementPoints = 0;
		}
		#endregion
		yield break;
	}
	
	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectConfusion";
			return true;
		}
		return false;	
	}
	
	public override MultiKeyContainer DefaultEffectInfo()
	{
		return new MultiKeyContainer {key = "effectConfusion"};
	}
}
