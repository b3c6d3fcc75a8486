/*
 * Adds the item's enhancement to armor bonus and its six ability score bonuses to the wearer's
 * stats on equip, and subtracts the same amounts on removal, each time before handing off to the
 * resistance handling in the base class.
 */
using UnityEngine;

public class ItemMisc : ItemWithResistances 
{
	public AbilityScores abilitiesBonuses;

	public override void Equip (D20Stats stats, bool refreshStats)
	{
		stats.armorClassInfo.armorBonus += enhancement;

		stats.abilityScores.charisma.score += abilitiesBonuses.charisma.score;
		stats.abilityScores.constitution.score += abilitiesBonuses.constitution.score;
		stats.abilityScores.dexterity.score += abilitiesBonuses.dexterity.score;
		stats.abilityScores.intellegence.score += abilitiesBonuses.intellegence.score;
		stats.abilityScores.strength.score += abilitiesBonuses.strength.score;
		stats.abilityScores.wisdom.score += abilitiesBonuses.wisdom.score;

		base.Equip (stats, refreshStats);
	}
	
	public override void Remove (D20Stats stats, bool refreshStats)
	{
		stats.armorClassInfo.armorBonus -= enhancement;

		// Removal subtracts the bonus values as they are now, so abilitiesBonuses must not change
		// between Equip and Remove or the wearer's scores will not return to where they were.
		stats.abilityScores.charisma.score -= abilitiesBonuses.charisma.score;
		stats.abilityScores.constitution.score -= abilitiesBonuses.constitution.score;
		stats.abilityScores.dexterity.score -= abilitiesBonuses.dexterity.score;
		stats.abilityScores.intellegence.score -= abilitiesBonuses.intellegence.score;
		stats.abilityScores.strength.score -= abilitiesBonuses.strength.score;
		stats.abilityScores.wisdom.score -= abilitiesBonuses.wisdom.score;

		base.Remove (stats, refreshStats);
	}
}
