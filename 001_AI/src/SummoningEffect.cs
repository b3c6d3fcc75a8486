/*
 * Creates units from the template at index id and marks each one as summoned. In battle it places
 * one unit on the target tile for the acting side, adds it to that side's summoned list and
 * recasts each active combat enchantment on it. On the world map a city cast spawns one unit at
 * the current sorcerer lord's summoning circle, and a tile cast spawns one unit or a dice-rolled
 * count, optionally for the roaming faction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SummoningEffect : SpellEffect
{
	public int id;

	public int diceType;

	[System.Xml.Serialization.XmlIgnore]
	public bool diceTypeSpecified;

	public int diceCount;

	[System.Xml.Serialization.XmlIgnore]
	public bool diceCountSpecified;

	public bool makeNeutral;

	[System.Xml.Serialization.XmlIgnore]
	public bool makeNeutralSpecified;

	/// <summary>
	/// Holds the unit just created in battle, so that the enchantment recasts and the tile marking
	/// below act on it.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	private BattleUnit tempBattleUnit;

	[System.Xml.Serialization.XmlIgnore]
	public EffectTargetEnum effectTarget;

	public override IEnumerator Apply(BattleTile targetTile)
	{
		// When this combat flag is set, nothing is summoned and the effect finishes at once.
		if(BattleGlobal.me.combatFlags[1] > 0)
		{
			FinishApplying();
			yield break;
		}
		WorldUnitData tempUnit = null;
		// The defender and attacker branches differ only in the extra CreateUnit arguments and in
		// which summoned list receives the unit.
		if(BattleTurnControl.currentFaction == BattleTurnControl.defenderFaction)
		{
			tempUnit = new WorldUnitData(Singleton<WorldArmyManager>.Me.unitsTemplate[id]);
			tempBattleUnit = BattleGlobal.unitsMenager.CreateUnit(tempUnit, targetTile.x, targetTile.y, true);
			tempBattleUnit.Stats.AddAbility(SpecialAbility.SummonedCreature);
			BattleUnitsMenager.defenderSummonedUnits.Add(tempBattleUnit);
		}
		else
		{
			tempUnit = new WorldUnitData(Singleton<WorldArmyManager>.Me.unitsTemplate[id]);
			tempBattleUnit = BattleGlobal.unitsMenager.CreateUnit(tempUnit, targetTile.x, targetTile.y, true, true, true);
			tempBattleUnit.Stats.AddAbility(SpecialAbility.SummonedCreature);
			BattleUnitsMenager.attackerSummonedUnits.Add(tempBattleUnit);
		}
		foreach(CombatEnchantmentContainer cec in BattleGlobal.combatEnchantments)
		{
			BattleGlobal.unitsMenager.StartCoroutine(cec.Recast(tempBattleUnit));
		}
		// The Summoner bonus is added to the level of the WorldUnitData the battle unit was built
		// from; for example, Summoner 2 on a level 3 template gives level 5.
		tempUnit.stats.AddAbility(SpecialAbility.SummonedCreature);
		if(BattleGlobal.abilityCaster != null)
		{
			int temp = 0;
			if(BattleGlobal.abilityCaster.Stats.HasAbility(SpecialAbility.Summoner, out temp))
			{
				tempUnit.stats.SetLevel(tempUnit.stats.level + temp, false);
			}
		}
		BattleGlobal.battleProjector.MarkTile(tempBattleUnit, true);
		FinishApplying();
		yield break;
	}

	public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
	{
		WorldUnitData tempUnit = null;
		bool flag = false;
		// Records whether the city tile already holds an army; if it does not, the new unit's army
		// is hidden.
		if (city.tile.army != null)
		{
			flag = true;
		}
		// The unit is placed on the summoning circle tile, not the city tile; the cast to
		// WorldSorcererLord throws if the current faction is another type.
		tempUnit = Singleton<WorldArmyManager>.Me.CreateUnit(id, ((WorldSorcererLord)WorldTurnManager.currentFaction).summmoningCircle.tile, WorldTurnManager.currentFaction);
		if (!flag)
		{
			tempUnit.army.isVisible = false;
		}
		tempUnit.stats.AddAbility(SpecialAbility.SummonedCreature);
		tempUnit.stats.SpecialFlags[1] = true;
		FinishApplying();
		yield break;
	}

	public override IEnumerator Apply(WorldTileData targetTile)
	{
		// The unit count comes from rolling diceCount dice with diceType sides; for example, 2
		// dice of 4 sides give 2 to 8 units, since Range excludes its upper bound.
		if(diceCount > 0)
		{
			int max = 0;
			for(int i = 0; i < diceCount; i++)
			{
				max += UnityEngine.Random.Range(1, diceType+1);
			}
			for(int i = 0; i < max; i++)
			{
				WorldUnitData tempUnit = null;
				tempUnit = Singleton<WorldArmyManager>.Me.CreateUnit(id, targetTile, (makeNeutral) ? WorldGlobal.roamingsFaction : WorldTurnManager.currentFaction);
				tempUnit.stats.AddAbility(SpecialAbility.SummonedCreature);
				tempUnit.stats.SpecialFlags[1] = true;
			}
		}
		else
		{
			WorldUnitData tempUnit = null;
			tempUnit = Singleton<WorldArmyManager>.Me.CreateUnit(id, targetTile, (makeNeutral) ? WorldGlobal.roamingsFaction : WorldTurnManager.currentFaction);
			tempUnit.stats.AddAbility(SpecialAbility.SummonedCreature);
			tempUnit.stats.SpecialFlags[1] = true;
		}
		FinishApplying();
		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.args.Clear();
		effectDescription.args.Add(Localization.instance.Get("unit_" + id));
		// Battle text needs only the unit name. World text adds a dice expression such as 2d4 when
		// dice are set, and then the template's mana upkeep.
		if (BattleGlobal.isBattleNow)
		{
			effectDescription.key = "effectSummoning";
		}
		else if (diceCount > 0)
		{
			effectDescription.key = "effectSummoningWorldMulti";
			effectDescription.args.Add(diceCount.ToString() + "d" + diceType.ToString());
			effectDescription.args.Add(Singleton<WorldArmyManager>.Me.unitsTemplate[id].manaUpkeepCost.ToString());
		}
		else
		{
			effectDescription.key = "effectSummoningWorld";
			effectDescription.args.Add(Singleton<WorldArmyManager>.Me.unitsTemplate[id].manaUpkeepCost.ToString());
		}
		return effectDescription;
	}

	public override bool AppliedEffectInfo()
	{
		return false;
	}
}
