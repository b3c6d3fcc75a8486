using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Collections;
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class FoundCityEffect : SpellEffect
{
	[XmlIgnore]
	public WorldArmyData army;
	public override IEnumerator Apply(WorldTileData targetTile)
	{
		bool cityExists = false;
		if (targetTile.Type == WorldTileType.AIR || targetTile.Type == WorldTileType.LAVA || targetTile.Type == WorldTileType.SHORE || targetTile.Type == WorldTileType.NONE)
		{
			yield break;
		}
		foreach (WorldTileData item in targetTile.NeighboursXbyX(7))
		{
			if (item.worldFeature != null && item.worldFeature.GetType() == typeof(WFCity))
			{
				cityExists = true;
				break;
			}
		}
		if (targetTile.worldFeature != null)
		{
			if (targetTile.worldFeature.GetType() == typeof(WFAncientRuin))
			{
				if (!cityExists)
				{
					(targetTile.worldFeature as WFAncientRuin).StartRestoration(targetTile.army, 3);
				}
				else
				{
					(targetTile.worldFeature as WFAncientRuin).CityTooClose();
				}
				cityExists = true;
			}
			else if (targetTile.worldFeature.GetType() == typeof(WFVolcanicRuins))
			{
				if (!cityExists)
				{
					(targetTile.worldFeature as WFVolcanicRuins).StartRestoration(targetTile.army, 3);
				}
				else
				{
					(targetTile.worldFeature as WFVolcanicRuins).CityTooClose();
				}
				cityExists = true;
			}
			else
			{
				cityExists = true;
			}
		}
		if (!cityExists)
		{
			army = targetTile.army;
			Singleton<WorldFeaturesManager>.Me.CreateCity(targetTile, WorldTurnManager.currentFaction, WorldGlobal.abilityCaster.stats.race, 5, 1000f);
			Singleton<WorldFeaturesManager>.Me.AdjustPlacement(targetTile, targetTile.worldFeature as WFCity);
			(targetTile.worldFeature as WFCity).SpawnCityGOS();
			Singleton<WorldArmyManager>.Me.DeselectArmy();
			targetTile.Corrupted = targetTile.army.faction.race == FactionRace.UNHALLOWED;
			Singleton<WorldArmyManager>.Me.RemoveUnit(WorldGlobal.abilityCaster, UnitRemoveCause.DAMAGE);
			if (army.units.Count > 0)
			{
				targetTile.worldFeature.EnterArmy(army);
			}
			if (army.faction.isControledByPlayer)
			{
				StatsAndAchievements.UnlockAchievement("SETTLE_CITY");
				if (WorldTurnManager.currentFaction.cities.Count == 20)
				{
					StatsAndAchievements.UnlockAchievement("CITIES_20");
				}
			}
			if (targetTile.tileGO != null && targetTile.IsVisibleByCurrentPlayer)
			{
				WorldGlobal.mapControl.RefreshPatchesGO(true);
			}
		}
	}
}
