/*
 * Summarises an automatic battle between two sides, each held as a list of AIAutoBattleUnit.
 * Losses, survivors, strength and flight are all derived from each unit's active, HP, initHP and
 * flee fields. A unit counts as dead when its HP is at or below zero. MakeResultAlive writes the
 * simulated outcome back to the world: it queues fleeing survivors, moves them to escape tiles,
 * flushes every unit's HP, then picks the winner from the world armies' remaining unit counts.
 * Every list-valued property builds a new list on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class AIAutoBattleResult
{
	public List<AIAutoBattleUnit> AllUnits
	{
		get
		{
			// Returns a new list with attackers first, then defenders, so adding to or removing
			// from it leaves both fields unchanged.
			List<AIAutoBattleUnit> list = new List<AIAutoBattleUnit>(attackers);
			list.AddRange(defenders);
			return list;
		}
	}

	public int AttackersHPDiff
	{
		get
		{
			// Starting HP of active attackers minus current HP of active survivors. Dead units add
			// nothing, so negative HP never lowers the loss. Example: initHP 100 and 50, one at 40
			// HP and one at -5, gives 150 - 40 = 110.
			return attackers.Where((AIAutoBattleUnit u) => u.active).Sum((AIAutoBattleUnit u) => u.initHP) - attackers.Where((AIAutoBattleUnit u) => !u.IsDead && u.active).Sum((AIAutoBattleUnit u) => u.HP);
		}
	}

	public float AttackersHPLostPercentage
	{
		get
		{
			// Divides by the same active initHP total, so 110 / 150 gives about 0.733. With no
			// active attackers this is float 0/0, which yields NaN.
			return (float)AttackersHPDiff / (float)attackers.Where((AIAutoBattleUnit u) => u.active).Sum((AIAutoBattleUnit u) => u.initHP);
		}
	}

	public int AttackersDeadDiff
	{
		get
		{
			// Active attackers minus active dead attackers, which is the number of active
			// attackers still alive. For example, 5 active with 2 dead gives 3.
			return attackers.Count((AIAutoBattleUnit u) => u.active) - attackers.Count((AIAutoBattleUnit u) => u.IsDead && u.active);
		}
	}

	public int DefendersHPDiff
	{
		get
		{
			// Same calculation as AttackersHPDiff, applied to the defenders.
			return defenders.Where((AIAutoBattleUnit u) => u.active).Sum((AIAutoBattleUnit u) => u.initHP) - defenders.Where((AIAutoBattleUnit u) => !u.IsDead && u.active).Sum((AIAutoBattleUnit u) => u.HP);
		}
	}

	public float DefendersHPLostPercentage
	{
		get
		{
			return (float)DefendersHPDiff / (float)defenders.Where((AIAutoBattleUnit u) => u.active).Sum((AIAutoBattleUnit u) => u.initHP);
		}
	}

	public int DefendersDeadDiff
	{
		get
		{
			// Like AttackersDeadDiff, this yields the count of active defenders still alive.
			return defenders.Count((AIAutoBattleUnit u) => u.active) - defenders.Count((AIAutoBattleUnit u) => u.IsDead && u.active);
		}
	}

	/// <summary>
	/// True when no active attacker has positive HP, and also when there are no active attackers at
	/// all.
	/// </summary>
	public bool AttackersIsDead => attackers.Count((AIAutoBattleUnit u) => u.active && u.HP > 0) == 0;

	public bool DefenderIsDead => defenders.Count((AIAutoBattleUnit u) => u.active && u.HP > 0) == 0;

	/// <summary>
	/// True if any attacker has flee set, whether active or not and whether alive or dead.
	/// </summary>
	public bool AttackerFlee => !(attackers.Count((AIAutoBattleUnit u) => u.flee) == 0);

	public bool DefenderFlee => !(defenders.Count((AIAutoBattleUnit u) => u.flee) == 0);

	public List<AIAutoBattleUnit> AliveAttackers => attackers.Where((AIAutoBattleUnit a) => a.active && !a.IsDead).ToList();

	public List<AIAutoBattleUnit> AliveDefenders => defenders.Where((AIAutoBattleUnit a) => a.active && !a.IsDead).ToList();

	/// <summary>
	/// Unlike AliveAttackers, this ignores active, so inactive units with HP at or below zero are
	/// included.
	/// </summary>
	public List<AIAutoBattleUnit> DeadAttackers => attackers.Where((AIAutoBattleUnit a) => a.IsDead).ToList();

	public List<AIAutoBattleUnit> DeadDefenders => defenders.Where((AIAutoBattleUnit a) => a.IsDead).ToList();

	/// <summary>
	/// Surviving active attackers that have either the SiegeEngine or the WallCrusher ability.
	/// </summary>
	public List<AIAutoBattleUnit> AttackerSiege => AliveAttackers.Where((AIAutoBattleUnit a) => a.unit.stats.HasAbility(SpecialAbility.SiegeEngine) || a.unit.stats.HasAbility(SpecialAbility.WallCrusher)).ToList();

	public bool AttackerHasSiege => AttackerSiege.Count > 0;

	public bool AttackerHasRanged => AliveAttackers.Count((AIAutoBattleUnit a) => a.unit.stats.HasRanged) > 0;

	public List<AIAutoBattleUnit> attackers;

	public List<AIAutoBattleUnit> defenders;

	public List<WorldArmyData> attackerArmies;

	public List<WorldArmyData> defenderArmies;

	public bool attackerWon;

	public bool boarding;

	public bool dontCheckJustAttack;

	/// <summary>
	/// With all set, sums the strength of every survivor and ignores ranged. Otherwise it keeps
	/// only survivors whose HasRanged equals ranged, so (false, false) gives melee-only strength.
	/// </summary>
	public float AttackerStrength(bool all, bool ranged)
	{
		if (all)
		{
			return AliveAttackers.Sum((AIAutoBattleUnit a) => a.unit.GetUnitStrength());
		}
		return AliveAttackers.Where((AIAutoBattleUnit a) => ranged == a.unit.stats.HasRanged).Sum((AIAutoBattleUnit a) => a.unit.GetUnitStrength());
	}

	public float DefenderStrength(bool all, bool ranged)
	{
		if (all)
		{
			return AliveDefenders.Sum((AIAutoBattleUnit a) => a.unit.GetUnitStrength());
		}
		return AliveDefenders.Where((AIAutoBattleUnit a) => ranged == a.unit.stats.HasRanged).Sum((AIAutoBattleUnit a) => a.unit.GetUnitStrength());
	}

	public static List<WorldUnitData> GetWorldUnits(List<AIAutoBattleUnit> autoBattleUnits)
	{
		return autoBattleUnits.Select((AIAutoBattleUnit u) => u.unit).ToList();
	}

	public void MakeResultAlive(bool fromBattleBoard = false)
	{
		// Custom battles return here before any world state is touched.
		if (BattleGlobal.isCustomBattle)
		{
			return;
		}
		if (!fromBattleBoard)
		{
			// Called from the battle board, this lookup is skipped and whatever escape tiles
			// BattleGlobal already holds are used.
			BattleGlobal.FindEscapeTiles();
		}
		AIAutoBattle.flushChanges = true;
		// AddRange appends to whatever the escape lists already contain, so the Distinct calls
		// below remove units queued twice.
		BattleGlobal.attackersToEscape.AddRange(from u in AliveAttackers
			where u.flee
			select u.unit);
		BattleGlobal.defendersToEscape.AddRange(from u in AliveDefenders
			where u.flee
			select u.unit);
		BattleGlobal.attackersToEscape = BattleGlobal.attackersToEscape.Distinct().ToList();
		BattleGlobal.defendersToEscape = BattleGlobal.defendersToEscape.Distinct().ToList();
		// Without an escape tile, the queued units are not transferred but stay in the escape
		// list.
		if (BattleGlobal.attackerEscapeTile != null)
		{
			Singleton<WorldArmyManager>.Me.Transfer(BattleGlobal.attackersToEscape, WorldCombatManager.attacker.faction, BattleGlobal.attackerEscapeTile, false);
		}
		if (BattleGlobal.defenderEscapeTile != null)
		{
			Singleton<WorldArmyManager>.Me.Transfer(BattleGlobal.defendersToEscape, WorldCombatManager.defender.faction, BattleGlobal.defenderEscapeTile, false);
		}
		// Runs after the transfers. Each unit writes its HP back to its world unit, and dead units
		// are removed unless the call came from the battle board.
		foreach (AIAutoBattleUnit battleUnit in AllUnits)
		{
			battleUnit.FlushChanges(fromBattleBoard);
		}
		AIAutoBattle.flushChanges = false;
		// The winner comes from the world armies' unit counts after removal, not from attackerWon.
		// If both sides are empty or both still have units, the result is a DRAW.
		if (WorldCombatManager.attacker.units.Count > 0 && WorldCombatManager.defender.units.Count == 0)
		{
			BattleGlobal.battleResults = BattleWinner.ATTACKER;
		}
		else if (WorldCombatManager.defender.units.Count > 0 && WorldCombatManager.attacker.units.Count == 0)
		{
			BattleGlobal.battleResults = BattleWinner.DEFENDER;
		}
		else
		{
			BattleGlobal.battleResults = BattleWinner.DRAW;
		}
	}
}
