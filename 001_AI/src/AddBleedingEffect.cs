using System;
using System.Collections;

/// <summary>
/// Adds a bleeding die to a unit that fails to resist.
/// </summary>
[Serializable]
public class AddBleedingEffect : SpellEffect
{
	public BleedingDie damageDies;

	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
		{
			// A successful save halves the die count using integer division, so 3 dice become 1
			// and 1 die becomes 0. This applies when saves halve damage.
			if (targetTile.resolutionResults.Saved && savedBehaviour == SavingThrowEffect.HalfDamage)
			{
				BleedingDie newDie = new BleedingDie();
				newDie.duration = BattleGlobal.currentSpell.duration;
				newDie.damageDie.count = (damageDies.damageDie.count / 2);
				newDie.damageDie.dieType = damageDies.damageDie.dieType;
				newDie.damageDie.damageType = damageDies.damageDie.damageType;
				targetTile.unit.Stats.bleedingDice.Add(newDie);
			}
			else
			{
				// A copy of the configured die is added, so every target gets its own
				// instance.
				BleedingDie fullDie = new BleedingDie();
				fullDie.duration = damageDies.duration;
				fullDie.damageDie = damageDies.damageDie;
				targetTile.unit.Stats.bleedingDice.Add(fullDie);
			}
		}
		FinishApplying();
		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectAddBleeding";
		effectDescription.args.Clear();
		string s = string.Empty;
		s += damageDies.damageDie.count.ToString();
		effectDescription.args.Add(s);
		effectDescription.args.Add(damageDies.duration.ToString());
		return effectDescription;
	}
}
