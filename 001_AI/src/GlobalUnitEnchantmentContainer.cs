/*
 * Casts a strategic spell on a set of units and tracks the per-unit copies. FirstCast filters
 * targets by diplomacy, registers the container with the casting lord and starts Cast. Cast may
 * wait on a spell visual, then resolves the spell unit by unit and sorts each unit into
 * managedSpells or failedTargets. Remove strips the managed copies and refreshes the units. Save
 * writes the state as text lines, and ChangeOwner ends the enchantment and recasts it over a new
 * unit set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class GlobalUnitEnchantmentContainer : GlobalEnchantmentContainer {
	public List<WorldUnitData> failedTargets = new List<WorldUnitData>();
	public List<WorldUnitData> originalTargets = new List<WorldUnitData>();
	public Dictionary<WorldUnitData, StrategicSpell> managedSpells = new Dictionary<WorldUnitData, StrategicSpell>();

	public GlobalUnitEnchantmentContainer(List<WorldUnitData> targetUnits, StrategicSpell spell, bool temporary = false)
	{
		isTemporary = temporary;
		// Works on a clone. The target list is kept by reference, so FirstCast's removals change
		// the caller's list.
		this.spell = spell.Clone();
		originalTargets = targetUnits;
		originalSpell = spell;
	}

	public GlobalUnitEnchantmentContainer()
	{

	}

	public void FirstCast()
	{
		if (!spell.PassedCountermagic())
		{
			spell.RemoveFromLord();
			return;
		}

		owner = WorldTurnManager.currentFaction as WorldSorcererLord;
		// The backward walk keeps RemoveAt from skipping entries. Units whose army faction never
		// passes CheckSpellDiplomacy are dropped, and the check is repeated for each such unit.
		for (int i = originalTargets.Count - 1; i >= 0; i--)
		{
			if (!possibleFactions.Contains(originalTargets[i].army.faction))
			{
				if (SpellManager.CheckSpellDiplomacy(spell, owner, originalTargets[i].army.faction))
				{ possibleFactions.Add(originalTargets[i].army.faction); }
			}

			if (!possibleFactions.Contains(originalTargets[i].army.faction))
			{ originalTargets.RemoveAt(i); }
		}

		ModifyDiplomacy();
		spell.container = this;
		// The spell is taken off the lord before Cast starts. When a visual plays, Cast waits on
		// SpellManager.canContinue, so its loop may run in later frames.
		if (isTemporary) (WorldTurnManager.currentFaction as WorldSorcererLord).temporaryUnitEnchantments.Add(this);
		else (WorldTurnManager.currentFaction as WorldSorcererLord).globalUnitEnchantments.Add(this);
		spell.RemoveFromLord();
		Singleton<SpellManager>.Me.StartCoroutine(Cast(originalTargets));
	}

	public void Recast(WorldUnitData unit)
	{
		// A unit already carrying a spell with this id is left alone; otherwise the spell is cast
		// on it without visuals.
		if (unit.defaultStrategicSpells.Where(a => a.id == spell.id).Count() > 0) return;
		List<WorldUnitData> list = new List<WorldUnitData>();
		list.Add(unit);
		Singleton<SpellManager>.Me.StartCoroutine(Cast(list, false));
	}

	public IEnumerator Cast(List<WorldUnitData> units, bool applyVisuals = true) {

		// units[0] anchors the visual, which is skipped when units is empty.
		if (!SpellManager.ignoreVisuals && !BattleGlobal.isBattleNow && applyVisuals && units.Count > 0)
		{
			Singleton<SpellManager>.Me.StartCoroutine(SpellManager.ApplyVisual(spell.spellVisualType, units[0].army.Tile, spell));
		}
		else SpellManager.canContinue = true;
		while (!SpellManager.canContinue) yield return new WaitForSeconds(0.1f);
		foreach (WorldUnitData unit in units)
		{
			// Units that fail the spell's ability restriction are skipped and recorded in neither
			// managedSpells nor failedTargets.
			if (!SpellManager.GetSpecialRestriction(spell.abilityRestriction, unit.stats)) continue;

			// Overload goes on a per-unit clone, leaving the container's spell unchanged for later
			// casts and for Save.
			StrategicSpell temporarySpell = spell.Clone();
			temporarySpell.HandleOverload();
			SpellResolutionInformation spellToResolve = temporarySpell.PrepareSpellInformation();
			SpellResolutionResults res = D20SpellEngine.ResolveSpell(unit.stats, spellToResolve);
			// An empty copy goes on the unit before the cloned effects are applied. The checks
			// below find it again by id.
			unit.defaultStrategicSpells.Add(spell.EmptyClone());
			List<SpellEffect> tempList = new List<SpellEffect>();
			foreach (SpellEffect effect in temporarySpell.effects) tempList.Add(effect.Clone());
			foreach (SpellEffect effect in tempList)
			{
				Singleton<WorldArmyManager>.Me.StartCoroutine(effect.Apply(unit, res));
			}
			// With ActAsDifferentSpellEffect, the copy is looked up under newID instead of the
			// spell's own id.
			if (spell.effects.Any(a => a.GetType() == typeof(ActAsDifferentSpellEffect)))
			{
				int tID = (spell.effects.Find(a => a.GetType() == typeof(ActAsDifferentSpellEffect)) as ActAsDifferentSpellEffect).newID;
				if (unit.defaultStrategicSpells.Any(a => a.id == tID))
				{
					if (unit.defaultStrategicSpells.Find(b => b.id == tID).effects.Count == 0)
					{
						unit.defaultStrategicSpells.Remove(unit.defaultStrategicSpells.Find(b => b.id == tID));
						failedTargets.Add(unit);
					}
					else managedSpells[unit] = unit.defaultStrategicSpells.Find(c => c.id == tID);
				}
				else failedTargets.Add(unit);
			}
			else if (unit.defaultStrategicSpells.Any(a => a.id == spell.id))
			{
				// A copy left with no effects is taken off and the unit is marked failed, whether
				// or not the spell is global.
				if (unit.defaultStrategicSpells.Find(b => b.id == spell.id).effects.Count == 0)
				{
					unit.defaultStrategicSpells.Remove(unit.defaultStrategicSpells.Find(b => b.id == spell.id));
					failedTargets.Add(unit);
				}
				else managedSpells[unit] = unit.defaultStrategicSpells.Find(c => c.id == spell.id);
			}
			else failedTargets.Add(unit);
			// Only the first unit finds currentSpell set; later passes only reset the cursor.
			if (WorldGlobal.currentSpell != null)
			{
				WorldGlobal.currentSpell.currentCastCost = 0;
				WorldGlobal.currentSpell = null;
				WorldGlobal.abilityCaster = null;
			}

			WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
		}
	}

	public override void Remove()
	{
		// Units are collected so RefreshPotentialSpells runs only after every managed copy has
		// been removed.
		List<WorldUnitData> list = new List<WorldUnitData>();
		foreach (var spell in managedSpells)
		{
			foreach (var effect in spell.Value.effects)
			{
				effect.Remove(spell.Key);
			}
			spell.Key.defaultStrategicSpells.Remove(spell.Value);
			spell.Key.RefreshActiveSpells();
			list.Add(spell.Key);
			
		}
		
		foreach (var item in list)
		{
			item.RefreshPotentialSpells();
		}

		killMe = true;
		base.Remove();
	}

	public override List<string> Save()
	{
		List<string> list = new List<string>();
		StringBuilder sb = new StringBuilder();
		sb.Append("Spell= ");
		sb.Append(spell.id.ToString());
		sb.Append(" ");
		sb.Append(spell.overloadCount.ToString());
		sb.Append(" ");
		sb.Append(spell.DC.ToString());
		sb.Append(" ");
		sb.Append(isTemporary.ToString());
		sb.Append(" ");
		sb.Append(spell.duration.ToString());
		list.Add(sb.ToString());

		if (failedTargets.Count > 0)
		{
			string s = "Failed= ";
			foreach (var unit in failedTargets)
			{
				// Failed units are written as unique ids, each followed by a space.
				s += unit.uniqueId.ToString() + " ";
			}
			list.Add(s);
		}

		foreach (var manTarget in managedSpells)
		{
			// Each managed unit's header holds its unique id, faction id and the copy's index in
			// defaultStrategicSpells, for example "42 3 1= {".
			list.Add(manTarget.Key.uniqueId.ToString() + " " + manTarget.Key.army.faction.factionID.ToString() + " " + manTarget.Key.defaultStrategicSpells.IndexOf(manTarget.Value).ToString() + "= {");
			foreach (var effect in manTarget.Value.effects)
			{
				string s = effect.localID.ToString() + "=" + effect.Save();
				list.Add(s);
			}

			list.Add("}");
		}
		return list;
	}

	public override void ChangeOwner(WorldSorcererLord newOwner)
	{
		Remove();
		owner.globalUnitEnchantments.Remove(this);
		var newSpell = spell.Clone();
		List<WorldUnitData> units = new List<WorldUnitData>();
		// Unit sets are rebuilt from spell.target over WorldTurnManager.factions. For any other
		// target kind, the new container is cast on an empty list. FirstCast sets the owner from
		// WorldTurnManager.currentFaction.
		switch (spell.target)
		{
			case global::worldTargetEnum.AllMyUnits:
				foreach (WorldArmyData army in newOwner.armies)
				{
					units.AddRange(army.units);
				}
				break;
			case global::worldTargetEnum.AllUnits:
				foreach (WorldFaction faction in WorldTurnManager.factions)
				{
					foreach (WorldArmyData army in faction.armies)
					{
						units.AddRange(army.units);
					}
				}
				break;
			case global::worldTargetEnum.AllOtherUnits:
				foreach (WorldFaction faction in WorldTurnManager.factions)
				{
					if (faction == newOwner) continue;
					foreach (WorldArmyData army in faction.armies)
					{
						units.AddRange(army.units);
					}
				}
				break;
		}
		GlobalUnitEnchantmentContainer cont = new GlobalUnitEnchantmentContainer(units, newSpell);
		cont.FirstCast();
	}
}
