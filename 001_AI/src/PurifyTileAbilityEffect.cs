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
public class PurifyTileAbilityEffect : SpellEffect
{
	public override IEnumerator Apply(WorldTileData targetTile)
	{
		WFShrine shrine;
		if (targetTile.CanBePurify)
		{
			if (targetTile.worldFeature != null && targetTile.worldFeature.GetType() == typeof(WFShrine) && (shrine = targetTile.worldFeature as WFShrine).guardians != null)
			{
				WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(Sounds.INTERFACE_ERROR, Vector2.one / 2f, "fi_WFShrineGuarderdError", "sw_OK", null, null, null, new string[0]));
			}
			else
			{
				WorldUnitData abilityCaster = WorldGlobal.abilityCaster;
				WorldArmyData army = WorldGlobal.abilityCaster.army;
				if (!army.busyUnits.Contains(abilityCaster))
				{
					army.busyUnits.Add(abilityCaster);
					if (army.leader == abilityCaster)
					{
						army.FindLeader();
					}
					if ((bool)army.armyGO)
					{
						Singleton<WorldArmyManager>.Me.RespawnArmy(army);
					}
					if (targetTile.purifyBuildCost < 0)
					{
						WorldGlobal.mapCreator.SetDetail("buildRoad_1", targetTile);
						targetTile.purifyBuildCost = WorldTileData.GetPurifyCost(targetTile);
					}
				}
				if (targetTile.workFollowTarget == null)
				{
					targetTile.workFollowTarget = UnityEngine.Object.Instantiate(Singleton<WorldFeaturesManager>.Me.workFollowTemplate);
					targetTile.workFollowTarget.transform.parent = WorldGlobal.gui.worldHUD.transform;
					targetTile.workFollowTarget.gameObject.transform.localScale = Vector3.one;
					if (targetTile.tileGO != null)
					{
						targetTile.workFollowTarget.target = targetTile.tileGO.gameObject.transform;
					}
					targetTile.workFollowTarget.targetTile = targetTile;
				}
				int workPower = 0;
				foreach (WorldUnitData unit in targetTile.army.units)
				{
					if (unit.stats.strategicAbilities.Contains(4))
					{
						workPower += 4;
					}
				}
				targetTile.workFollowTarget.AddWorkFollowTarget(targetTile, WorkProgressEnum.PURIFY, Mathf.CeilToInt((float)targetTile.purifyBuildCost / workPower));
			}
		}
		yield break;
	}
}
