/*
 * Keeps one combat enchantment alive on the battlefield: it applies the spell's effects to units
 * or tiles, reapplies them each turn, and strips them when the spell ends. FirstCast or CityCast
 * runs first; it registers the container and picks the targets. Then it starts one of the Cast
 * variants, which store each per-target spell instance in managedSpells or managedTileSpells.
 * Upkeep reads those maps each turn of the owning faction, and Remove reads them at expiry.
 * Refresh and Recast keep the unit map in step with which units are currently legal targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatEnchantmentContainer : GlobalEnchantmentContainer
{
	/// <summary>
	/// Unit to the spell instance pushed onto that unit by Cast or Recast; Upkeep reapplies through
	/// it and Remove strips it.
	/// </summary>
	public Dictionary<BattleUnit, TacticalSpell> managedSpells = new Dictionary<BattleUnit, TacticalSpell>();
	public Dictionary<BattleTile, TacticalSpell> managedTileSpells = new Dictionary<BattleTile, TacticalSpell>();
	/// <summary>
	/// Units whose spell instance ended up with no effects on the first cast; Refresh leaves them
	/// out so they are not recast.
	/// </summary>
	public List<BattleUnit> failedTargets = new List<BattleUnit>();
	public BattleTargetEnum combatEnchantmentType;
	public TacticalSpell originalCombatSpell;
	public BattleTile targetTile;
	/// <summary>
	/// Visual effect created for CETile casts; this container owns it and Remove destroys it.
	/// </summary>
	public GameObject particles;

	public CombatEnchantmentContainer(TacticalSpell sp)
	{
		originalCombatSpell = sp;
		combatEnchantmentType = sp.tacticalTarget;
		// With as, owner is null when the current faction is not a WorldSorcererLord.
		owner = BattleTurnControl.currentFaction as WorldSorcererLord;
	}

	/// <summary>
	/// Runs only on the owning faction's turns, as checked against owner.
	/// </summary>
	public override void Upkeep()
	{
		var flag = false;
		if (owner != BattleTurnControl.currentFaction)
		{
			return;
		}
		// Post-decrement tests the old value. With duration 1, the test fails and duration drops
		// to 0, effects apply once, and the check at the end removes the spell in the same call.
		// With duration 0, removal happens here and flag stops a second Remove.
		if (!originalCombatSpell.infinite && originalCombatSpell.duration-- <= 0)
		{
			flag = true;
			killMe = true;
			Remove();
		}
		else
		{
			switch (combatEnchantmentType)
			{
				case BattleTargetEnum.CEAllUnits:
				case BattleTargetEnum.CEMyUnits:
				case BattleTargetEnum.CEEnemyUnits:
					foreach (var kvp in managedSpells)
					{
						kvp.Value.ApplyEffects(kvp.Key.position.tiles[0]);
					}
					break;
				case BattleTargetEnum.CEBattlefield:
					originalCombatSpell.CEOTS(originalCombatSpell);
					break;
				case BattleTargetEnum.CETile:
					foreach (var kvp in managedTileSpells)
					{
						// ApplyEffects applies all of the tile spell's effects, so it runs once per
						// tile each turn.
						kvp.Value.ApplyEffects(kvp.Key);
					}
					break;
			}
		}

		// Catches the turn on which this call's decrement brought duration to zero.
		if (!originalCombatSpell.infinite && originalCombatSpell.duration <= 0 && !flag)
		{
			killMe = true;
			Remove();
		}
	}

	public override void Remove()
	{
		BattleGUI.me.ceManager.RemoveItem(originalCombatSpell);

		switch (combatEnchantmentType)
		{
			case BattleTargetEnum.CEAllUnits:
			case BattleTargetEnum.CEMyUnits:
			case BattleTargetEnum.CEEnemyUnits:
				foreach (var kvp in managedSpells)
				{
					kvp.Value.RemoveSpell(kvp.Key.position.tiles[0], false);
				}
				break;
			case BattleTargetEnum.CEBattlefield:
				// A battlefield spell has no per-target instances, so the original spell is
				// removed once, through tile [0,0], with the second argument true.
				originalCombatSpell.RemoveSpell(BattleGlobal.tiles[0, 0], true);
				break;
			case BattleTargetEnum.CETile:
				UnityEngine.Object.Destroy(particles);
				particles = null;
				break;
		}
	}

	/// <summary>
	/// The parameter targetTile shadows the field of the same name and is used only by the CETile
	/// branch.
	/// </summary>
	public System.Collections.IEnumerator FirstCast(BattleTile targetTile = null, bool forFree = false)
	{
		if (BattleGlobal.abilityCaster != null)
		{
			BattleGlobal.abilityCaster.CurrentMovementPoints = 0;
		}
		// A spell whose id is 115 is not added to BattleGlobal.combatEnchantments or to the GUI
		// list.
		if (originalCombatSpell.id != 115)
		{
			BattleGlobal.combatEnchantments.Add(this);
			BattleGUI.me.ceManager.PrepareItem(this);
		}
		switch (combatEnchantmentType)
		{
			case BattleTargetEnum.CEAllUnits:
				// Resolution results go onto each target tile first, so they are there when Cast
				// applies the effects.
				foreach (var u in BattleUnitsMenager.AllAliveUnits)
				{
					u.position.Tile.resolutionResults = D20SpellEngine.ResolveSpell(u.Stats, originalCombatSpell.PrepareSpellInformation());
				}
				BattleGlobal.unitsMenager.StartCoroutine(Cast(BattleUnitsMenager.AllAliveUnits, forFree));
				break;
			case BattleTargetEnum.CEEnemyUnits:
				foreach (var u in BattleUnitsMenager.GetOppositeUnits(BattleTurnControl.currentFaction))
				{
					u.position.Tile.resolutionResults = D20SpellEngine.ResolveSpell(u.Stats, originalCombatSpell.PrepareSpellInformation());
				}
				BattleGlobal.unitsMenager.StartCoroutine(Cast(BattleUnitsMenager.GetOppositeUnits(BattleTurnControl.currentFaction), forFree));
				break;
			case BattleTargetEnum.CEMyUnits:
				foreach (var u in BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction))
				{
					u.position.Tile.resolutionResults = D20SpellEngine.ResolveSpell(u.Stats, originalCombatSpell.PrepareSpellInformation());
				}
				BattleGlobal.unitsMenager.StartCoroutine(Cast(BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction), forFree));
				break;
			case BattleTargetEnum.CEBattlefield:
				BattleGlobal.unitsMenager.StartCoroutine(BattlefieldCast(forFree));
				break;
			case BattleTargetEnum.CETile:
				var potentialTargets = SpellManager.GetSpellTargets(targetTile, originalCombatSpell.tacticalSpellAOE, true, originalCombatSpell);
				Singleton<SpellManager>.Me.ShowSpellName(targetTile, originalCombatSpell.spellName);
				var tempEffect = Singleton<SpellManager>.Me.spellVisualEffects.Find(a => a.effectID == originalCombatSpell.spellVisualID);
				if (tempEffect != null)
				{
					// Stored in particles so that Remove can destroy the effect later.
					particles = UnityEngine.Object.Instantiate(tempEffect.gameObject);
					particles.GetComponent<SpellVisualEffect>().target = targetTile;
					particles.GetComponent<SpellVisualEffect>().battleTarget = targetTile.LogicPosition;
					particles.transform.position = targetTile.transform.position;
					particles.GetComponent<SpellVisualEffect>().canUpdate = true;
				}
				// Only tiles holding a unit get resolution results; empty tiles in the area still
				// go to Cast.
				foreach (var t in potentialTargets)
				{
					if (t.unit != null)
					{
						t.resolutionResults = D20SpellEngine.ResolveSpell(t.unit.Stats, originalCombatSpell.PrepareSpellInformation());
					}
				}
				// StartCoroutine runs Cast at once up to its yield break, so abilityCaster is
				// still set while Cast runs. An ability cast therefore does not mark
				// spellCastThisTurn.
				BattleGlobal.unitsMenager.StartCoroutine(Cast(potentialTargets, forFree));
				break;
		}
		if (BattleGlobal.abilityCaster != null && !Singleton<WorldCombatManager>.Me.automatic && BattleTurnControl.currentFaction.isControledByPlayer)
		{
			BattleGlobal.unitsMenager.SelectUnit(BattleGlobal.abilityCaster);
		}
		BattleGlobal.abilityCaster = null;
		yield break;
	}

	public System.Collections.IEnumerator CityCast(WorldFaction cityFaction)
	{
		BattleGUI.me.ceManager.PrepareItem(this);
		// The city's faction becomes the owner, so Upkeep then runs on that faction's turns.
		owner = cityFaction as WorldSorcererLord;
		BattleGlobal.combatEnchantments.Add(this);
		// There is no CETile case, so a tile enchantment cast from a city is registered but
		// applies nothing.
		switch (combatEnchantmentType)
		{
			case BattleTargetEnum.CEAllUnits:
				foreach (var u in BattleUnitsMenager.AllAliveUnits)
				{
					u.position.Tile.resolutionResults = D20SpellEngine.ResolveSpell(u.Stats, originalCombatSpell.PrepareSpellInformation());
				}
				// City casts are free in every case.
				BattleGlobal.unitsMenager.StartCoroutine(Cast(BattleUnitsMenager.AllAliveUnits, true));
				break;
			case BattleTargetEnum.CEEnemyUnits:
				foreach (var u in BattleUnitsMenager.GetOppositeUnits(cityFaction))
				{
					u.position.Tile.resolutionResults = D20SpellEngine.ResolveSpell(u.Stats, originalCombatSpell.PrepareSpellInformation());
				}
				BattleGlobal.unitsMenager.StartCoroutine(Cast(BattleUnitsMenager.GetOppositeUnits(cityFaction), true));
				break;
			case BattleTargetEnum.CEMyUnits:
				foreach (var u in BattleUnitsMenager.GetFactionUnits(cityFaction))
				{
					u.position.Tile.resolutionResults = D20SpellEngine.ResolveSpell(u.Stats, originalCombatSpell.PrepareSpellInformation());
				}
				BattleGlobal.unitsMenager.StartCoroutine(Cast(BattleUnitsMenager.GetFactionUnits(cityFaction), true));
				break;
			case BattleTargetEnum.CEBattlefield:
				BattleGlobal.unitsMenager.StartCoroutine(BattlefieldCast(true));
				break;
		}
		yield break;
	}

	public System.Collections.IEnumerator Cast(List<BattleUnit> targets, bool forFree = false)
	{
		// Unless visuals go on each target, one global visual plays at tile [7,7].
		if (originalCombatSpell.spellVisualType != VisualType.OnEachTarget)
		{
			BattleGlobal.unitsMenager.StartCoroutine(SpellManager.ApplyVisual(VisualType.Global, BattleGlobal.tiles[7, 7], originalCombatSpell));
		}
		foreach (var u in targets)
		{
			if (!originalCombatSpell.GetSingleTargetLegality(u))
			{
				continue;
			}
			if (originalCombatSpell.spellVisualType == VisualType.OnEachTarget)
			{
				BattleGlobal.unitsMenager.StartCoroutine(SpellManager.ApplyVisual(VisualType.Instant, u.position.Tile, originalCombatSpell));
			}
			// The empty clone is pushed onto the unit, and the cloned effects are then applied to
			// the unit's first tile.
			var temporarySpell = originalCombatSpell.EmptyClone();
			temporarySpell.HandleOverload();
			temporarySpell.spellOwner = originalCombatSpell.spellOwner;
			u.currentTacticalSpells.Add(temporarySpell);
			var tempList = new List<SpellEffect>();
			foreach (var ef in originalCombatSpell.effects)
			{
				tempList.Add(ef.Clone());
			}
			foreach (var ef in tempList)
			{
				BattleGlobal.unitsMenager.StartCoroutine(ef.Apply(u.position.tiles[0]));
			}
			// The check reads the unit's last spell entry. If it still has no effects after Apply,
			// the cast on that unit counts as failed: the entry is popped and the unit is
			// recorded.
			if (u.currentTacticalSpells[u.currentTacticalSpells.Count - 1].effects.Count == 0)
			{
				u.currentTacticalSpells.RemoveAt(u.currentTacticalSpells.Count - 1);
				failedTargets.Add(u);
			}
			else
			{
				managedSpells[u] = u.currentTacticalSpells[u.currentTacticalSpells.Count - 1];
			}
		}
		BattleGUI.UpdateManabar();
		Singleton<SpellManager>.Me.ShowSpellName(BattleGlobal.Tiles[7, 7], originalCombatSpell.spellName);
		// Only a paid spell cast outside an ability uses up the turn's spell and switches the
		// spellbook button.
		if (BattleGlobal.abilityCaster == null && !forFree)
		{
			BattleGlobal.spellCastThisTurn = true;
			BattleGlobal.battleGUI.spellbookButton.GetComponent<BetterUIButton>().SwitchSpellbookState(true);
		}
		BattleGlobal.currentSpell = null;
		BattleGlobal.battleGUI.SetCursor(0);
		originalCombatSpell.isCE = false;
		yield break;
	}

	public System.Collections.IEnumerator Cast(List<BattleTile> targets, bool forFree = false)
	{
		foreach (var u in targets)
		{
			// For CETile and CEBattlefield spells the legality check is skipped, so tiles without
			// a unit still receive effects.
			if (originalCombatSpell.tacticalTarget != BattleTargetEnum.CETile &&
				originalCombatSpell.tacticalTarget != BattleTargetEnum.CEBattlefield &&
				!originalCombatSpell.GetSingleTargetLegality(u.unit))
			{
				continue;
			}
			var temporarySpell = originalCombatSpell.Clone();
			temporarySpell.spellOwner = originalCombatSpell.spellOwner;
			temporarySpell.HandleOverload();
			u.currentTacticalSpells.Add(originalCombatSpell.EmptyClone());
			var tempList = new List<SpellEffect>();
			foreach (var ef in originalCombatSpell.effects)
			{
				tempList.Add(ef.Clone());
			}
			foreach (var ef in tempList)
			{
				// Each effect is given the spell's information to resolve later, because unit
				// stats were resolved only for occupied tiles.
				ef.spellToResolveForLater = originalCombatSpell.PrepareSpellInformation();
				BattleGlobal.unitsMenager.StartCoroutine(ef.Apply(u));
			}
			// An entry with no effects is popped; unlike the unit overload, the tile is not
			// recorded as failed.
			if (u.currentTacticalSpells[u.currentTacticalSpells.Count - 1].effects.Count == 0)
			{
				u.currentTacticalSpells.RemoveAt(u.currentTacticalSpells.Count - 1);
			}
			else
			{
				managedTileSpells[u] = u.currentTacticalSpells[u.currentTacticalSpells.Count - 1];
			}
		}
		BattleGUI.UpdateManabar();
		if (!forFree && BattleGlobal.abilityCaster == null)
		{
			BattleGlobal.spellCastThisTurn = true;
			BattleGlobal.battleGUI.spellbookButton.GetComponent<BetterUIButton>().SwitchSpellbookState(true);
		}
		BattleGlobal.currentSpell = null;
		BattleGlobal.battleGUI.SetCursor(0);
		originalCombatSpell.isCE = false;
		yield break;
	}

	/// <summary>
	/// Clones the spell and runs CEApply for each of the clone's effects against the original
	/// spell; nothing is added to either map.
	/// </summary>
	public System.Collections.IEnumerator BattlefieldCast(bool forFree = false)
	{
		BattleGlobal.unitsMenager.StartCoroutine(SpellManager.ApplyVisual(VisualType.Global, BattleGlobal.tiles[7, 7], originalCombatSpell, false));
		var temporarySpell = originalCombatSpell.Clone();
		temporarySpell.HandleOverload();
		temporarySpell.effects.ForEach(a =>
		{
			BattleGlobal.unitsMenager.StartCoroutine(a.CEApply(originalCombatSpell));
		});
		if (BattleGlobal.abilityCaster == null && !forFree)
		{
			BattleGlobal.spellCastThisTurn = true;
		}
		BattleGlobal.currentSpell = null;
		BattleGlobal.battleGUI.SetCursor(0);
		// The spellbook button switches whenever the cast is paid, whether or not an ability
		// caster is set.
		if (!forFree)
		{
			BattleGlobal.battleGUI.spellbookButton.GetComponent<BetterUIButton>().SwitchSpellbookState(true);
		}
		yield break;
	}

	/// <summary>
	/// Applies the enchantment to one unit that joined the target set after the first cast. It adds
	/// the unit to managedSpells only if the new entry gains effects.
	/// </summary>
	public System.Collections.IEnumerator Recast(BattleUnit targetUnit)
	{
		if (!originalCombatSpell.GetTargetLegality(targetUnit.position.Tile, false, true))
		{
			yield break;
		}
		GeneralSpell temporarySpell = originalCombatSpell.Clone();
		temporarySpell.HandleOverload();
		targetUnit.currentTacticalSpells.Add(originalCombatSpell.EmptyClone());
		var tempList = new List<SpellEffect>();
		foreach (var ef in originalCombatSpell.effects)
		{
			tempList.Add(ef.Clone());
		}
		targetUnit.position.Tile.resolutionResults = D20SpellEngine.ResolveSpell(targetUnit.Stats, originalCombatSpell.PrepareSpellInformation());
		foreach (var ef in tempList)
		{
			BattleGlobal.unitsMenager.StartCoroutine(ef.Apply(targetUnit.position.tiles[0]));
		}
		if (targetUnit.currentTacticalSpells[targetUnit.currentTacticalSpells.Count - 1].effects.Count == 0)
		{
			targetUnit.currentTacticalSpells.RemoveAt(targetUnit.currentTacticalSpells.Count - 1);
		}
		else
		{
			managedSpells[targetUnit] = targetUnit.currentTacticalSpells[targetUnit.currentTacticalSpells.Count - 1];
		}
		yield break;
	}

	public void Refresh()
	{
		var tempMan = new List<BattleUnit>();
		// Candidates are taken from the current faction's view. For CETile no case matches and the
		// list stays empty, so nothing changes.
		switch (originalCombatSpell.tacticalTarget)
		{
			case BattleTargetEnum.CEAllUnits:
				tempMan.AddRange(BattleUnitsMenager.AllAliveUnits);
				break;
			case BattleTargetEnum.CEEnemyUnits:
				tempMan.AddRange(BattleUnitsMenager.GetOppositeUnits(BattleTurnControl.currentFaction));
				break;
			case BattleTargetEnum.CEMyUnits:
				tempMan.AddRange(BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction));
				break;
			case BattleTargetEnum.CEBattlefield:
				return;
		}
		foreach (var u in failedTargets)
		{
			tempMan.Remove(u);
		}
		// Units already mapped lose their instance if they are no longer legal targets. Unmapped
		// units that are not in failedTargets get Recast.
		foreach (var u in tempMan)
		{
			if (managedSpells.ContainsKey(u) && managedSpells[u] != null)
			{
				if (!originalCombatSpell.GetTargetLegality(u.position.Tile, false, true))
				{
					managedSpells[u].RemoveSpell(u.position.Tile, false);
					managedSpells.Remove(u);
				}
			}
			else
			{
				BattleGlobal.unitsMenager.StartCoroutine(Recast(u));
			}
		}
	}
}
