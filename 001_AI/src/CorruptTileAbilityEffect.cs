using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics;
using UnityEngine;

[DebuggerStepThrough()]
[DesignerCategory("code")]
[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class CorruptTileAbilityEffect: SpellEffect
{
	public CorruptTileAbilityEffect()
	{
		
	}
	
	public override IEnumerator Apply(WorldTileData targetTile)
	{
		if (targetTile.CanBeCorrupted)
		{
			WorldUnitData caster = WorldGlobal.abilityCaster;
			WorldArmyData casterArmy = WorldGlobal.abilityCaster.army;
			if (!casterArmy.busyUnits.Contains(caster))
			{
				casterArmy.busyUnits.Add(caster);
				if (casterArmy.leader == caster)
				{
					casterArmy.FindLeader();
				}
				if (casterArmy.armyGO)
				{
					WorldArmyManager.Me.RespawnArmy(casterArmy);
				}
			
				if (targetTile.corruptionBuildCost < 0)
				{
					WorldGlobal.mapCreator.SetDetail("buildRoad_1", targetTile);
					targetTile.corruptionBuildCost = WorldTileData.GetCorruptionCost(targetTile);
				}
			}
			if (targetTile.workFollowTarget == null)
			{
				targetTile.workFollowTarget = (WorkProgressFollowTarget)UnityEngine.Object.Instantiate(WorldFeaturesManager.Me.workFollowTemplate);
				targetTile.workFollowTarget.transform.parent = WorldGlobal.gui.worldHUD.transform;
				targetTile.workFollowTarget.gameObject.transform.localScale = Vector3.one;
				if (targetTile.tileGO != null)
				{
					targetTile.workFollowTarget.target = targetTile.tileGO.gameObject.transform;
				}
				targetTile.workFollowTarget.targetTile = targetTile;
			}
			
			int temp = 0;
			foreach (WorldUnitData u in targetTile.army.units)
			{
				if (u.stats.strategicAbilities.Contains(3))
				{
					temp += 4;
				}
			}
			
			targetTile.workFollowTarget.AddWorkFollowTarget(targetTile, WorkProgressEnum.CORRUPT, Mathf.CeilToInt(targetTile.corruptionBuildCost / temp));
		}
		yield break;
	}
}
