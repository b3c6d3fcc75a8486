/*
 * Casts a strategic spell on a set of cities and keeps the per-city copies it manages. FirstCast
 * filters targets by diplomacy, registers the container with the casting lord and runs Cast. Cast
 * resolves the spell per city and sorts each city into managedSpells or failedTargets. Upkeep runs
 * each managed copy's turn-start hook, then charges mana or counts down duration, and Remove
 * undoes every managed effect. Save writes the state as text lines, and ChangeOwner ends the
 * enchantment and recasts it for another target set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class GlobalCityEnchantmentContainer : GlobalEnchantmentContainer {
	public List<WFCity> failedTargets = new List<WFCity>();
	public List<WFCity> originalTargets = new List<WFCity>();
	public Dictionary<WFCity, StrategicSpell> managedSpells = new Dictionary<WFCity, StrategicSpell>();
	
	public GlobalCityEnchantmentContainer()
	{
		
	}
	
	public GlobalCityEnchantmentContainer(List<WFCity> targetCities, StrategicSpell spell, bool temporary = false)
	{
		isTemporary = temporary;
		// The container works on a clone, while originalSpell keeps the caster's object. The
		// target list is kept by reference, so FirstCast's removals change the caller's list.
		this.spell = spell.Clone();
		originalSpell = spell;
		originalTargets = targetCities;
	}

	public void FirstCast()
	{
		// A countered spell is only taken off the lord; nothing is registered or cast.
		if (!spell.PassedCountermagic())
		{
			spell.RemoveFromLord();
			return;
		}

		spell.container = this;
		owner = WorldTurnManager.currentFaction as WorldSorcererLord;
		// Walks backward so RemoveAt does not skip entries. A faction enters possibleFactions the
		// first time CheckSpellDiplomacy passes for it. A faction that fails is checked again for
		// each of its cities, and those cities are dropped.
		for (int i = originalTargets.Count - 1; i >= 0; i--)
		{
			if (!possibleFactions.Contains(originalTargets[i].CapturedBy))
			{
				if (SpellManager.CheckSpellDiplomacy(spell, owner, originalTargets[i].CapturedBy))
				{ possibleFactions.Add(originalTargets[i].CapturedBy); }
			}
			
			if (!possibleFactions.Contains(originalTargets[i].CapturedBy))
			{ originalTargets.RemoveAt(i); }
		}
		
		ModifyDiplomacy();
		
		if (isTemporary && !spell.isGlobal) (WorldTurnManager.currentFaction as WorldSorcererLord).temporaryCityEnchantments.Add(this);
		else (WorldTurnManager.currentFaction as WorldSorcererLord).globalCityEnchantments.Add(this);
		
		// Cast has no yield before its loop, so StartCoroutine processes every city right away and
		// managedSpells is filled before the check below.
		Singleton<SpellManager>.Me.StartCoroutine(Cast(originalTargets));
		
		// A non-global spell that took hold on no city is undone immediately.
		if (!spell.isGlobal && managedSpells.Count == 0)
		{
			Remove();
			owner.globalCityEnchantments.Remove(this);
		}

		WorldGlobal.currentSpell = null;
		WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
		spell.RemoveFromLord();
	}
	
	/// <summary>
	/// Re-applies the spell to one city through the same Cast path, visual included.
	/// </summary>
	public void Recast(WFCity city)
	{
		List<WFCity> list = new List<WFCity>();
		list.Add(city);
		Singleton<SpellManager>.Me.StartCoroutine(Cast(list));
	}
	
	//UPKEEP
	public override void Upkeep()
	{
		foreach (var spell in managedSpells)
		{
			// Each managed copy runs its turn-start coroutine before the mana or duration check,
			// so it still runs on the turn the enchantment ends.
			Singleton<SpellManager>.Me.StartCoroutine(spell.Value.OnTurnStart(spell.Key));
		}

		if (!isTemporary)
		{
			// The test is strictly greater: with 5 crystals and an upkeep of 5, the enchantment
			// ends instead of paying.
			if ((WorldTurnManager.currentFaction as WorldSorcererLord).manaCrystals > spell.manaUpkeepCost)
			{
				(WorldTurnManager.currentFaction as WorldSorcererLord).manaCrystals -= spell.manaUpkeepCost;
			}
			else
			{
				killMe = true;
				Remove();
			}
		}
		else
		{
			spell.duration--;
			// Ends once duration drops below zero. A duration of 2 survives two upkeeps (2 to 1,
			// then 1 to 0) and ends on the third.
			if (spell.duration < 0)
			{
				killMe = true;
				Remove();
			}
		}
	}
	
	public IEnumerator Cast(List<WFCity> targets) {
		
		foreach (WFCity city in targets)
		{
			Singleton<SpellManager>.Me.StartCoroutine(SpellManager.ApplyVisual(spell.spellVisualType, city.tile, spell));
			// Overload is applied to a per-city clone, so the container's spell keeps its base
			// values for later casts and for Save.
			StrategicSpell temporarySpell = spell.Clone();
			temporarySpell.HandleOverload();
			SpellResolutionInformation spellToResolve = temporarySpell.PrepareSpellInformation();
			SpellResolutionResults res = D20SpellEngine.ResolveSpell(city, spellToResolve);
			// An empty copy of the spell goes on the city before the cloned effects are applied
			// with the resolution result. The checks below find that copy again by id.
			city.activeSpells.Add(spell.EmptyClone());
			List<SpellEffect> tempList = new List<SpellEffect>();
			foreach (SpellEffect effect in temporarySpell.effects) tempList.Add(effect.Clone());
			foreach (SpellEffect effect in tempList)
			{
				effect.strategicSpellParent = temporarySpell as StrategicSpell;
				Singleton<WorldArmyManager>.Me.StartCoroutine(effect.Apply(city, res));
			}
			// A spell carrying ActAsDifferentSpellEffect is tracked under that effect's newID
			// instead of its own id.
			if (spell.effects.Any(a => a.GetType() == typeof(ActAsDifferentSpellEffect)))
			{
				int tID = (spell.effects.Find(a => a.GetType() == typeof(ActAsDifferentSpellEffect)) as ActAsDifferentSpellEffect).newID;
				if (city.activeSpells.Any(a => a.id == tID))
				{
					// A copy with no effects left is taken off the city and the city is marked
					// failed. Otherwise the copy becomes the managed spell for that city.
					if (city.activeSpells.Find(b => b.id == tID).effects.Count == 0)
					{
						city.activeSpells.Remove(city.activeSpells.Find(b => b.id == tID));
						failedTargets.Add(city);
					}
					else managedSpells[city] = city.activeSpells.Find(c => c.id == tID);
				}
				else failedTargets.Add(city);
			}
			else if (city.activeSpells.Any(a => a.id == spell.id))
			{
				if (city.activeSpells.Find(b => b.id == spell.id).effects.Count == 0)
				{
					city.activeSpells.Remove(city.activeSpells.Find(b => b.id == spell.id));
					// Unlike the newID branch, an emptied copy marks the city failed only for
					// global spells.
					if (spell.isGlobal) failedTargets.Add(city);
				}
				else managedSpells[city] = city.activeSpells.Find(c => c.id == spell.id);
			}
			else failedTargets.Add(city);

			// Only the first city finds currentSpell set; later passes only reset the cursor.
			if (WorldGlobal.currentSpell != null)
			{
				WorldGlobal.currentSpell.currentCastCost = 0;
				WorldGlobal.currentSpell = null;
				WorldGlobal.abilityCaster = null;
			}

			WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
		}
		yield break;
	}
	
	public override void Remove()
	{
		// Each managed effect is removed from its city before the copy leaves activeSpells.
		// base.Remove then refreshes the magic panel and reports the dispel.
		foreach (var spell in managedSpells)
		{
			foreach (var effect in spell.Value.effects)
			{
				effect.Remove(spell.Key);
			}
			spell.Key.activeSpells.Remove(spell.Value);
		}
		
		managedSpells.Clear();
		killMe = true;
		base.Remove();
	}
	
	public override List<string> Save()
	{
		List<string> list = new List<string>();
		StringBuilder sb = new StringBuilder();
		// The first line holds spell id, overload count, DC, temporary flag and duration, for
		// example "Spell= 12 1 15 False 3".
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
				// Each failed city appends its tile x, y and plane id.
				s += unit.tile.x.ToString() + " " + unit.tile.y.ToString() + " " + unit.tile.plane.id.ToString();
				}
			list.Add(s);
		}
		
		foreach (var manTarget in managedSpells)
		{
			// Each managed city opens a block headed by its tile x, y and plane id. The block
			// lists "localID=saved effect" lines and closes with "}".
			list.Add(manTarget.Key.tile.x.ToString() + " " + manTarget.Key.tile.y.ToString() + " " + manTarget.Key.tile.plane.id.ToString() + "= {");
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
		// The enchantment is fully undone and dropped from the old owner before a fresh clone is
		// cast.
		Remove();
		owner.globalCityEnchantments.Remove(this);
		var newSpell = spell.Clone();
		List<WFCity> cities = new List<WFCity>();
		// Targets are recomputed from spell.target; any other target kind ends the enchantment
		// without a recast. FirstCast sets the owner from WorldTurnManager.currentFaction, not
		// from newOwner.
		switch (spell.target)
		{
			case global::worldTargetEnum.AllCities:
				foreach (WorldFaction faction in WorldTurnManager.ActiveFactions)
				{
					cities.AddRange(faction.cities);
				}
				GlobalCityEnchantmentContainer cont = new GlobalCityEnchantmentContainer(cities, newSpell);
				cont.FirstCast();
				break;
			case global::worldTargetEnum.AllMyCities:
				cities.AddRange(newOwner.cities);
				GlobalCityEnchantmentContainer cont2 = new GlobalCityEnchantmentContainer(cities, newSpell);
				cont2.FirstCast();
				break;
			case global::worldTargetEnum.AllOtherCities:
				foreach (WorldFaction faction in WorldTurnManager.ActiveFactions)
				{
					if (faction == newOwner) continue;
					cities.AddRange(faction.cities);
				}
				GlobalCityEnchantmentContainer cont3 = new GlobalCityEnchantmentContainer(cities, newSpell);
				cont3.FirstCast();
				break;
		}
	}
}
