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
public class BuildRoadEffect: SpellEffect
{
	public BuildRoadEffect()
	{
		
	}
	
	public override IEnumerator Apply(WorldTileData targetTile)
	{
		if (targetTile.CanBuildRoad)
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
			
				if (targetTile.roadBuildCost < 0)
				{
					WorldGlobal.mapCreator.SetDetail("buildRoad_1", targetTile);
					targetTile.roadBuildCost = WorldTileData.GetRoadBuildCost(targetTile);
				}
				
				int temp = 0;
				foreach (WorldUnitData u in targetTile.army.busyUnits)
				{
					if (u.stats.strategicAbilities.Contains(2))
					{
						if (u.stats.race == FactionRace.DWARVES)
						{
							temp += 2;
						}
						else
						{
							++temp;
						}
					}
				}
				
				if (targetTile.workFollowTarget == null)
				{
					targetTile.workFollowTarget = (WorkProgressFollowTarget)UnityEngine.Object.Instantiate(WorldFeaturesManager.Me.workFollowTemplate);
					targetTile.workFollowTarget.transform.parent = WorldGlobal.gui.worldHUD.transform;
					targetTile.workFollowTarget.gameObject.transform.localScale = Vector3.one;
					if (targetTile.tileGO != null)
					{
						targetTile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().target = targetTile.tileGO.gameObject.transform;
					}
					targetTile.workFollowTarget.gameObject.GetComponent<WorkProgressFollowTarget>().targetTile = targetTile;
				}
				targetTile.workFollowTarget.AddWorkFollowTarget(targetTile, WorkProgressEnum.ROAD, Mathf.CeilToInt(targetTile.roadBuildCost / temp));
			}
		}
		yield break;
	}
}
