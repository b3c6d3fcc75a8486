/*
 * Holds the per-unit state for an automatic battle: a world unit, its battle unit, and simulated
 * HP tracked against a starting value. Damage and squad size scale with the fraction of HP left.
 * Reset restores HP and rerolls initiative. FlushChanges writes HP back to the world unit, strips
 * tactical spells, then either removes a dead unit or recomputes its squad count. CanLevelUp caps
 * the levels gained above the default level.
 */
using System.Linq;
using UnityEngine;

public class AIAutoBattleUnit
{
	public WorldArmyData army;

	public WorldUnitData unit;

	public BattleUnit bUnit;

	public int initHP;

	public int HP;

	public int avgDamage;

	public bool active;

	public bool castSomething;

	public BattlePosition position;

	public bool attacker;

	public bool flee;

	public int initiative;

	/// <summary>
	/// Scales base damage by a Lerp from 1 to maxSquadCount at HP/initHP. For example, avgDamage
	/// 10, max squads 5 and HP 50/100 give Lerp 3, so 30. Mathf.Lerp clamps t to the range 0 to 1,
	/// so negative HP gives a factor of 1.
	/// </summary>
	public int AvgDamage => Mathf.RoundToInt((float)avgDamage * Mathf.Lerp(1f, unit.stats.maxSquadCount, (float)HP / (float)initHP));

	public int SquadCount => Mathf.RoundToInt(Mathf.Lerp(1f, unit.stats.maxSquadCount, (float)HP / (float)initHP));

	public bool IsDead => HP <= 0;

	public void SetInitiative()
	{
		// Random.Range with int arguments excludes the upper bound, so the roll is 0 to 20 plus
		// the dexterity bonus.
		initiative = Random.Range(0, 21) + unit.stats.abilityScores.dexterity.bonus;
	}

	public void FlushChanges(bool fromBattleBoard)
	{
		unit.stats.hitPoints = HP;
		// Walks the tactical spells from last to first, removing each one from the unit's tile.
		for (int index = bUnit.currentTacticalSpells.Count; index > 0; index--)
		{
			bUnit.currentTacticalSpells[index - 1].RemoveSpell(bUnit.position.Tile);
		}
		// A flush from the battle board never removes the unit, even a dead one; it only
		// recomputes the squad count.
		if (unit.stats.hitPoints <= 0 && !fromBattleBoard)
		{
			Singleton<WorldArmyManager>.Me.RemoveUnit(unit, UnitRemoveCause.DAMAGE, true);
		}
		else
		{
			UpdateSquadCountSimple();
		}
	}

	public void Reset()
	{
		HP = initHP;
		SetInitiative();
	}

	/// <summary>
	/// Heroes may gain 10 levels above their default level and other units 5. A sorcerer faction
	/// with the Warlord discipline adds disciplineWarlordBonus to either cap.
	/// </summary>
	public bool CanLevelUp
	{
		get
		{
			if (unit.stats.IsHero)
			{
				if (army.faction.IsSorcerer && (army.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Warlord))
				{
					if (unit.stats.level - unit.stats.defaultLevel >= 10 + Constants.DisciplineConsts.disciplineWarlordBonus)
					{
						return false;
					}
				}
				else if (unit.stats.level - unit.stats.defaultLevel >= 10)
				{
					return false;
				}
			}
			else if (army.faction.IsSorcerer && (army.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Warlord))
			{
				if (unit.stats.level - unit.stats.defaultLevel >= 5 + Constants.DisciplineConsts.disciplineWarlordBonus)
				{
					return false;
				}
			}
			else if (unit.stats.level - unit.stats.defaultLevel >= 5)
			{
				return false;
			}
			return true;
		}
	}

	public void UpdateSquadCountSimple()
	{
		unit.stats.hitPoints = Mathf.Clamp(unit.stats.hitPoints, 0, unit.stats.MaxHitPoints);
		int hitPoints = unit.stats.hitPoints;
		int hitPointsPerSquad = 0;
		// With maxSquadCount 0 the per-squad HP stays 0, so every figure is dropped only when HP
		// is 0.
		if (unit.stats.maxSquadCount != 0)
		{
			hitPointsPerSquad = unit.stats.MaxHitPoints / unit.stats.maxSquadCount;
		}
		// Drops one figure for each figure whose lower HP threshold is not exceeded. Example:
		// MaxHitPoints 100 and 5 squads give 20 each. At HP 50, figures 5 and 4 go (50 <= 80 and
		// 50 <= 60), leaving 3.
		for (int figure = unit.stats.squadCount; figure > 0; figure--)
		{
			if (hitPoints <= (figure - 1) * hitPointsPerSquad)
			{
				unit.stats.squadCount--;
			}
		}
		if (unit.stats.squadCount > 0)
		{
			int i;
			// Adds figures while HP exceeds (squadCount + i) * MaxHitPointsPerFigure. With 20 per
			// figure, HP 50 and a count of 1, i reaches 2, giving 3 figures.
			for (i = 0; unit.stats.hitPoints > (unit.stats.squadCount + i) * unit.stats.MaxHitPointsPerFigure; i++)
			{
			}
			int extraFigures = i;
			unit.stats.squadCount += extraFigures;
		}
	}
}
