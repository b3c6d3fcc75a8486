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
public class RecallToSummoningCircleEffect: SpellEffect
{
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
	
	public RecallToSummoningCircleEffect()
	{
		
	}
	
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added && BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction)
		{
			if (BattleUnitsMenager.AttackerAliveUnits.Contains(targetTile.unit) && !BattleUnitsMenager.attackerSummonedUnits.Contains(targetTile.unit))
			{
				yield return BattleGlobal.unitsMenager.StartCoroutine(Recall(targetTile.unit, true));
			}
			
			if (BattleUnitsMenager.DefenderAliveUnits.Contains(targetTile.unit) && !BattleUnitsMenager.defenderSummonedUnits.Contains(targetTile.unit))
			{
				yield return BattleGlobal.unitsMenager.StartCoroutine(Recall(targetTile.unit, false));
			}
		}
		
		FinishApplying();
	}
	
	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
	{
		yield return SpellManager.Me.StartCoroutine(Recall(targetUnit));
	}
	
	public IEnumerator Recall(BattleUnit unit, bool attacker)
	{
		foreach(Transform ob in unit.transform.FindChild("members"))
		{
			ob.gameObject.AddComponent<MaterialFader>();
		}
		yield return new WaitForSeconds(2);
		unit.Stats.RemoveAbility(SpecialAbility.Cursed);
		if (unit is BattleUnit)
		{
			if (unit as BattleUnit == BattleUnitsMenager.selectedUnit)
			{
				BattleGlobal.unitsMenager.DeselectUnit();
			}
			BattleGlobal.battleProjector.UnMarkTile(unit, false);
			UnityEngine.Object.Destroy((unit as BattleUnit).hudText);
		}
		WFCity sCircle;
		if (attacker)
		{
			BattleUnitsMenager.attacker.units.Remove(unit.worldUnit);
			BattleUnitsMenager.attackerUnits.Remove(unit as BattleUnit);
			sCircle = (BattleUnitsMenager.attacker.faction as WorldSorcererLord).summmoningCircle;
		}
		else
		{
			BattleUnitsMenager.defender.units.Remove(unit.worldUnit);
			BattleUnitsMenager.defenderUnits.Remove(unit as BattleUnit);
			sCircle = (BattleUnitsMenager.defender.faction as WorldSorcererLord).summmoningCircle;
		}
		bool ok = false;
		if (sCircle.tile.army == null)
		{
			sCircle.tile.army = new WorldArmyData();
			sCircle.tile.army.faction = attacker ? BattleTurnControl.attackerFaction : BattleTurnControl.defenderFaction;
			sCircle.tile.army.Plane = sCircle.tile.plane;
			sCircle.tile.army.Tile = sCircle.tile;
			sCircle.tile.army.units.Add(unit.worldUnit);
			sCircle.tile.army.Position = sCircle.tile.Position;
			unit.worldUnit.army = sCircle.tile.army;
			ok = true;
			sCircle.tile.army.faction.armies.Add(sCircle.tile.army);
		}
		else if (sCircle.tile.army != null && sCircle.tile.army.units.Count < 16)
		{
			sCircle.tile.army.units.Add(unit.worldUnit);
			unit.worldUnit.army = sCircle.tile.army;
			ok = true;	
		}
		else
		{
			foreach(WorldTileData t in sCircle.tile.Neighbours8)
			{
				if (t.army == null)
				{
					t.army = new WorldArmyData();
					t.army.faction = attacker ? BattleTurnControl.attackerFaction : BattleTurnControl.defenderFaction;
					t.army.Plane = sCircle.tile.plane;
					t.army.Tile = t;
					t.army.units.Add(unit.worldUnit);
					unit.worldUnit.army = t.army;
					ok = true;
					t.army.faction.armies.Add(t.army);
					break;
				}
				else if (t.army != null && t.army.units.Count < 16)
				{
					t.army.units.Add(unit.worldUnit);
					unit.worldUnit.army = t.army;
					ok = true;
					break;
				}
			}
		}
		
		if (!ok)
		{
			foreach(WorldTileData t in sCircle.tile.Neighbours24)
			{
				if (t.army == null)
				{
					t.army = new WorldArmyData();
					t.army.faction = attacker ? BattleTurnControl.attackerFaction : BattleTurnControl.defenderFaction;
					t.army.Plane = sCircle.tile.plane;
					t.army.Tile = t;
					t.army.units.Add(unit.worldUnit);
					unit.worldUnit.army = t.army;
					t.army.faction.armies.Add(t.army);
					ok = true;
					break;
				}
				else if (t.army != null && t.army.units.Count < 16)
				{
					t.army.units.Add(unit.worldUnit);
					unit.worldUnit.army = t.army;
					ok = true;
					break;
				}
			}
		}
		if (!ok)
		{
			unit.worldUnit.army = sCircle.tile.army;
		}
		unit.worldUnit.army.FindLeader();
		UnityEngine.Object.Destroy(unit.gameObject);
		if (BattleUnitsMenager.AttackerIsDead || BattleUnitsMenager.DefenderIsDead)
		{
			yield return WorldCombatManager.Me.StartCoroutine(BattleGlobal.me.EndBattle(false));
		}
	}
	
	public IEnumerator Recall(WorldUnitData unit)
	{
		if (!unit.army.faction.IsSorcerer)
		{
			yield break;
		}
		WorldArmyData oldArmy = unit.army;
		WFCity sCircle = (unit.army.faction as WorldSorcererLord).summmoningCircle;
		bool ok = false;
		if (sCircle.tile.army == null)
		{
			sCircle.tile.army = new WorldArmyData();
			sCircle.tile.army.faction = unit.army.faction;
			sCircle.tile.army.Plane = sCircle.tile.plane;
			sCircle.tile.army.Tile = sCircle.tile;
			sCircle.tile.army.units.Add(unit);
			sCircle.tile.army.Position = sCircle.tile.Position;
			sCircle.tile.army.AIStats = unit.army.AIStats;
			unit.army = sCircle.tile.army;
			ok = true;
			sCircle.tile.army.faction.armies.Add(sCircle.tile.army);
		}
		else if (sCircle.tile.army != null && sCircle.tile.army.units.Count < 16)
		{
			sCircle.tile.army.units.Add(unit);
			unit.army = sCircle.tile.army;
			ok = true;	
		}
		else
		{
			foreach(WorldTileData t in sCircle.tile.Neighbours8)
			{
				if (t.army == null)
				{
					t.army = new WorldArmyData();
					t.army.faction = unit.army.faction;
					t.army.Plane = sCircle.tile.plane;
					t.army.Tile = t;
					t.army.units.Add(unit);
					unit.army = t.army;
					t.army.faction.armies.Add(t.army);
					ok = true;
					break;
				}
				else if (t.army != null && t.army.units.Count < 16)
				{
					t.army.units.Add(unit);
					unit.army = t.army;
					ok = true;
					break;
				}
			}
		}
		
		if (!ok)
		{
			foreach(WorldTileData t in sCircle.tile.Neighbours24)
			{
				if (t.army == null)
				{
					t.army = new WorldArmyData();
					t.army.faction = unit.army.faction;
					t.army.Plane = sCircle.tile.plane;
					t.army.Tile = t;
					t.army.units.Add(unit);
					unit.army = t.army;
					t.army.faction.armies.Add(t.army);
					ok = true;
					break;
				}
				else if (t.army != null && t.army.units.Count < 16)
				{
					t.army.units.Add(unit);
					unit.army = t.army;
					ok = true;
					break;
				}
			}
		}
		if (!ok)
		{
			unit.army = sCircle.tile.army;
		}
		unit.army.FindLeader();
		oldArmy.units.Remove(unit);
		if (oldArmy.units.Count <= 0)
		{
			WorldArmyManager.Me.RemoveArmy(oldArmy, -1, false);
		}
	}
	
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectRecallToSummoningCircle";
		effectDescription.args.Clear();
		return effectDescription;
	}
}
