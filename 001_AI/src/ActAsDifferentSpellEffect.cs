/*
 * Rewrites the name, id and icon of the last spell in a unit's list so that it shows as another
 * spell. In battle it changes the unit's tactical list, and on the world map the unit's strategic
 * list. The added flag makes each instance rename only once, and only the battle path calls
 * FinishApplying.
 */
using System;
using System.Collections;

[Serializable]
public class ActAsDifferentSpellEffect : SpellEffect
{
	public int newID;

	public string newIcon;

	public string newName;

	public override IEnumerator Apply(BattleTile targetTile)
	{
		// The spell being granted must already be the list's last entry; on an empty list the
		// index is -1 and the access throws.
		if (!added)
		{
			targetTile.unit.currentTacticalSpells[targetTile.unit.currentTacticalSpells.Count - 1].spellName = newName;
			targetTile.unit.currentTacticalSpells[targetTile.unit.currentTacticalSpells.Count - 1].id = newID;
			targetTile.unit.currentTacticalSpells[targetTile.unit.currentTacticalSpells.Count - 1].icon = newIcon;
			added = true;
		}
		FinishApplying();
		yield break;
	}

	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
	{
		if (!added)
		{
			targetUnit.defaultStrategicSpells[targetUnit.defaultStrategicSpells.Count - 1].spellName = newName;
			targetUnit.defaultStrategicSpells[targetUnit.defaultStrategicSpells.Count - 1].id = newID;
			targetUnit.defaultStrategicSpells[targetUnit.defaultStrategicSpells.Count - 1].icon = newIcon;
			added = true;
		}
		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectFalseSpell";
		effectDescription.args.Clear();
		effectDescription.args.Add(Localization.Localize(newName));
		return effectDescription;
	}
}
