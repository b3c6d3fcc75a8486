/*
 * Builds a battle panel listing defeated units from both sides that are neither Undead nor
 * Construct and whose corpse is not yet used. It then waits for an action button and, on Use with
 * a unit selected, restores that unit and places it on the field for the faction whose turn it is.
 * Selection and click state sit in static fields written by AnimateDeadTemplate through Select and
 * by the action buttons. Activating the panel in ShowDeadUnits fires OnEnable when the panel was
 * inactive, which clears that state. ShowDeadUnits must run as a coroutine because it polls for
 * the click.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * Animate dead panel script
 */
public class AnimateDeadPanel : MonoBehaviour
{
	// Template for unit entry
	public AnimateDeadTemplate dispelTemplate;
	// Grid for unit entries
	public UIGrid grid;
	public GameObject dispelButton;

	// Last selected unit
	public static AnimateDeadTemplate lastSpell;
	/// <summary>
	/// Defaults to Use and is overwritten only by an action button's click, since OnEnable resets
	/// the selection and click flag but not this.
	/// </summary>
	public static AnimateDeadWindowEnum lastAction = AnimateDeadWindowEnum.Use;

	/// <summary>
	/// Set by an action button; WaitForButtonClick loops until it is true.
	/// </summary>
	public static bool clicked = false;


	// Resets last selection
	private void OnEnable()
	{
		// Clearing both fields makes a selection or click from an earlier showing unable to end
		// the new wait or pick a stale unit.
		lastSpell = null;
		clicked = false;
	}

	/**
	 * Shows GE window of battle panel
	 */
	public static IEnumerator ShowGEDispelWindow()
	{
		// The panel coroutine is started on WorldCombatManager.Me, so the caller yields until the
		// player has chosen and the deploy has finished.
		yield return WorldCombatManager.Me.StartCoroutine(BattleGUI.me.animateDead.ShowDeadUnits());
	}

	// Shows window with dead units we can animate
	public IEnumerator ShowDeadUnits()
	{
		gameObject.SetActive(true);
		// Clear entries
		Utils.DestroyChildrenImmidiate(grid.transform);

		// Go through attacker and defender defeated units and check which one can be animated
		List<BattleUnit> undead = new List<BattleUnit>();
		// Both sides' defeated units are offered, so a corpse from either army can be raised.
		undead.AddRange(BattleUnitsMenager.attackerDefeatedUnits);
		undead.AddRange(BattleUnitsMenager.defenderDefeatedUnits);
		// Example: a defeated Undead unit, or one whose corspeUsed is already true, is dropped and
		// gets no entry.
		undead = undead.Where(a => !a.Stats.HasAbility(SpecialAbility.Undead) && !a.Stats.HasAbility(SpecialAbility.Construct) && !a.corspeUsed).ToList();

		foreach (BattleUnit unit in undead)
		{
			// Each entry keeps its BattleUnit so that Select, and later the Use branch, can reach
			// the unit through lastSpell.
			AnimateDeadTemplate entry = Instantiate(dispelTemplate);
			entry.nameLabel.text = Localization.Localize(unit.Stats.name);
			entry.transform.parent = grid.transform;
			entry.transform.localScale = Vector3.one;
			entry.transform.localPosition = Vector3.zero;
			entry.unit = unit;
			entry.selected.enabled = false;
			IconsManager.SetIcon(unit.worldUnit, entry.spellIcon);
		}

		// Repos items
		grid.repositionNow = true;

		// Wait for click
		yield return StartCoroutine(WaitForButtonClick());

		// Check which button
		if (lastAction == AnimateDeadWindowEnum.Use && lastSpell != null)
		{
			// Reached only with a unit selected; choosing Use with nothing selected is handled
			// as skip.
			List<WorldUnitData> attackerUnits = new List<WorldUnitData>();
			// A single-unit list is the side being deployed; the opposing list stays empty, so
			// DeployAuto only places this unit.
			attackerUnits.Add(lastSpell.unit.worldUnit);

			// Full hit points come first, then the figure refresh, then the squad count reset to
			// its maximum, so the unit returns at full strength.
			lastSpell.unit.Stats.hitPoints = lastSpell.unit.Stats.MaxHitPoints;
			lastSpell.unit.Stats.RefreshFigureCount();
			lastSpell.unit.Stats.startingSquadCount = lastSpell.unit.Stats.maxSquadCount;

			lastSpell.unit.corspeUsed = true;

			List<WorldUnitData> defenderUnits = new List<WorldUnitData>();
			// The raised unit joins whichever faction is acting now, regardless of which side it
			// was defeated on.
			if (BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction)
			{
				lastSpell.unit.worldUnit.army = WorldCombatManager.attacker;

				BattleUnitsMenager.attackerSummonedUnits.Add(lastSpell.unit);

				// As the attacker list with forAttacker true, the unit is placed on free attacker
				// deployment tiles.
				DeployAuto(attackerUnits, defenderUnits, 16, 16, false, true);
			}
			else
			{
				lastSpell.unit.worldUnit.army = WorldCombatManager.defender;

				BattleUnitsMenager.defenderSummonedUnits.Add(lastSpell.unit);

				// Passed as the defender list with forAttacker false, so it lands on defender
				// deployment tiles.
				DeployAuto(defenderUnits, attackerUnits, 16, 16, false, false);
			}

		}
		else
		{
			// Skip return
			SpellManager.skipRemoval = true;
			// Reached on any non-Use action, or on Use with no unit selected; skipRemoval is set
			// for SpellManager and nothing is deployed.
			gameObject.SetActive(false);
			yield break;
		}

		gameObject.SetActive(false);
	}

	public IEnumerator WaitForButtonClick()
	{
		while (!clicked)
		{
			// Checks the flag every 0.1 seconds with no timeout, so the panel stays open until a
			// button is pressed.
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Called by each template's OnClick; only one entry shows the selection mark at a time.
	/// </summary>
	public void Select(AnimateDeadTemplate template)
	{
		// Set previous selected as unselected
		if (lastSpell != null)
		{
			lastSpell.selected.enabled = false;
		}

		// Set this template as last selected template
		lastSpell = template;
		lastSpell.selected.enabled = true;
	}





	/// <summary>
	/// Sorts units into size and range buckets, ranks free deployment tiles by mean distance from
	/// the other side's free tiles, then fills big units on 2x2 spots and small units on the tiles
	/// that remain.
	/// </summary>
	private void DeployAuto(List<WorldUnitData> attackerUnits, List<WorldUnitData> defenderUnits,
	int width, int height, bool aiOnly, bool forAttacker)
	{
		// Only S2x2 and S1x1 units that are not SHIP and have no directDeploy enter any bucket;
		// each bucket is ordered weakest first.
		List<WorldUnitData> attackerRangedBig = attackerUnits.Where(u => u.stats.size == UnitSize.S2x2 && u.HasRanged &&
			u.stats.type != UnitType.SHIP && u.directDeploy == null)
																   .OrderBy(u => u.GetUnitStrength(false)).ToList();
		List<WorldUnitData> attackerRangedSmall = attackerUnits.Where(u => u.stats.size == UnitSize.S1x1 && u.HasRanged &&
			u.stats.type != UnitType.SHIP && u.directDeploy == null)
																	 .OrderBy(u => u.GetUnitStrength(false)).ToList();
		List<WorldUnitData> attackerMeleeBig = attackerUnits.Where(u => u.stats.size == UnitSize.S2x2 && !u.HasRanged &&
			u.stats.type != UnitType.SHIP && u.directDeploy == null)
																  .OrderBy(u => u.GetUnitStrength(false)).ToList();
		List<WorldUnitData> attackerMeleeSmall = attackerUnits.Where(u => u.stats.size == UnitSize.S1x1 && !u.HasRanged &&
			u.stats.type != UnitType.SHIP && u.directDeploy == null)
																	.OrderBy(u => u.GetUnitStrength(false)).ToList();

		List<WorldUnitData> defenderRangedBig = defenderUnits.Where(u => u.stats.size == UnitSize.S2x2 && u.HasRanged &&
			u.stats.type != UnitType.SHIP && u.directDeploy == null)
																   .OrderBy(u => u.GetUnitStrength(false)).ToList();
		List<WorldUnitData> defenderRangedSmall = defenderUnits.Where(u => u.stats.size == UnitSize.S1x1 && u.HasRanged &&
			u.stats.type != UnitType.SHIP && u.directDeploy == null)
																	 .OrderBy(u => u.GetUnitStrength(false)).ToList();
		List<WorldUnitData> defenderMeleeBig = defenderUnits.Where(u => u.stats.size == UnitSize.S2x2 && !u.HasRanged &&
			u.stats.type != UnitType.SHIP && u.directDeploy == null)
																  .OrderBy(u => u.GetUnitStrength(false)).ToList();
		List<WorldUnitData> defenderMeleeSmall = defenderUnits.Where(u => u.stats.size == UnitSize.S1x1 && !u.HasRanged &&
			u.stats.type != UnitType.SHIP && u.directDeploy == null)
																	.OrderBy(u => u.GetUnitStrength(false)).ToList();

		List<BattleTile> attackerTiles = new List<BattleTile>();
		List<BattleTile> defenderTiles = new List<BattleTile>();

		BattleTile tile;
		// Find free deployment tiles
		for (int x = 0; x < BattleGlobal.tiles.GetLength(0); x++)
		{
			for (int y = 0; y < BattleGlobal.tiles.GetLength(1); y++)
			{
				tile = BattleGlobal.tiles[x, y];
				// A tile enters a side's list only if deployment is enabled for that side and no
				// unit stands on it.
				if (tile.attackerDeployEnabled && tile.unit == null) attackerTiles.Add(tile);
				if (tile.defenderDeployEnabled && tile.unit == null) defenderTiles.Add(tile);
			}
		}

		// Calculate preferences for attacker
		foreach (BattleTile aTile in attackerTiles)
		{
			BattleTile t = aTile;
			// Example: a tile at distances 2 and 4 from the two free defender tiles gets 3; with
			// no opposing tiles every value is 0.
			aTile.avgDeployLength = defenderTiles.Count == 0 ? 0f : (float)defenderTiles.Average(p => BattleTile.Distance(p, t));
		}

		// Calculate preferences for defender
		foreach (BattleTile aTile in defenderTiles)
		{
			BattleTile t = aTile;
			aTile.avgDeployLength = attackerTiles.Count == 0 ? 0f : (float)attackerTiles.Average(p => BattleTile.Distance(p, t));
		}

		// Order tiles by distance
		attackerTiles = attackerTiles.OrderByDescending(t => t.avgDeployLength).ToList<BattleTile>();
		defenderTiles = defenderTiles.OrderByDescending(t => t.avgDeployLength).ToList<BattleTile>();

		// A tile can anchor a 2x2 unit only when its up, upRight and right neighbours exist and
		// allow deployment; whether they are occupied is checked while placing.
		List<BattleTile> attackerBig = attackerTiles.Where(t => t.up != null && t.up.AttackerDeployEnabled &&
			t.upRight != null && t.upRight.AttackerDeployEnabled && t.right != null && t.right.AttackerDeployEnabled).ToList<BattleTile>();

		List<BattleTile> defenderBig = defenderTiles.Where(t => t.up != null && t.up.DefenderDeployEnabled &&
			t.upRight != null && t.upRight.DefenderDeployEnabled && t.right != null && t.right.DefenderDeployEnabled).ToList<BattleTile>();


		int count = 0;

		// First deploy attacker big ranged
		foreach (WorldUnitData uData in attackerRangedBig)
		{
			// Check iterator
			if (count > attackerBig.Count - 1) break;
			// Get current tile
			tile = attackerBig[count];
			// Invalid tile
			while (tile.up.unit != null || tile.upRight.unit != null || tile.right.unit != null)
			{
				// Skips anchors whose neighbours hold a unit. Count is shared with the big melee
				// loop, so melee starts where ranged stopped: after ranged uses indices 0 and 1,
				// melee starts at 2.
				count++;
				if (count > attackerBig.Count - 1) break;
				tile = attackerBig[count];
			}
			// Leaves the bucket once the anchor list runs out; the remaining units are not placed.
			if (count > attackerBig.Count - 1) break;

			BattleGlobal.unitsMenager.CreateUnit(uData, tile.x, tile.y, false, false, forAttacker);
			count++;
		}

		// Defender big ranged
		int count2 = 0;
		foreach (WorldUnitData uData in defenderRangedBig)
		{
			// Check iterator
			if (count2 > defenderBig.Count - 1) break;
			// Get current tile
			tile = defenderBig[count2];
			// Invalid tile
			while (tile.up.unit != null || tile.upRight.unit != null || tile.right.unit != null)
			{
				// The same skip-and-advance as the attacker side, over defender anchors with their
				// own index.
				count2++;
				if (count2 > defenderBig.Count - 1) break;
				tile = defenderBig[count2];
			}
			if (count2 > defenderBig.Count - 1) break;

			BattleGlobal.unitsMenager.CreateUnit(uData, tile.x, tile.y, false, false, forAttacker);
			count2++;
		}

		// Attacker big melee
		foreach (WorldUnitData uData in attackerMeleeBig)
		{
			// Check iterator
			if (count > attackerBig.Count - 1) break;
			// Get current tile
			tile = attackerBig[count];
			// Invalid tile
			while (tile.up.unit != null || tile.upRight.unit != null || tile.right.unit != null)
			{
				count++;
				if (count > attackerBig.Count - 1) break;
				tile = attackerBig[count];
			}
			if (count > attackerBig.Count - 1) break;

			BattleGlobal.unitsMenager.CreateUnit(uData, tile.x, tile.y, false, false, forAttacker);
			count++;
		}

		// Defender big melee
		foreach (WorldUnitData uData in defenderMeleeBig)
		{
			// Check iterator
			if (count2 > defenderBig.Count - 1) break;
			// Get current tile
			tile = defenderBig[count2];
			// Invalid tile
			while (tile.up.unit != null || tile.upRight.unit != null || tile.right.unit != null)
			{
				count2++;
				if (count2 > defenderBig.Count - 1) break;
				tile = defenderBig[count2];
			}
			if (count2 > defenderBig.Count - 1) break;

			BattleGlobal.unitsMenager.CreateUnit(uData, tile.x, tile.y, false, false, forAttacker);
			count2++;
		}

		// Small units go on remaining free tiles
		attackerTiles = attackerTiles.Where(t => t.unit == null).OrderByDescending(t => t.avgDeployLength).ToList<BattleTile>();
		defenderTiles = defenderTiles.Where(t => t.unit == null).OrderByDescending(t => t.avgDeployLength).ToList<BattleTile>();

		// One index covers small ranged and then small melee, so ranged units get the farther
		// tiles; extra units beyond the tile count are not placed.
		int counter = 0;
		// Attacker small ranged
		foreach (WorldUnitData uData in attackerRangedSmall)
		{
			// Check iterator
			if (counter > attackerTiles.Count - 1) break;
			// Get current tile
			tile = attackerTiles[counter];

			BattleGlobal.unitsMenager.CreateUnit(uData, tile.x, tile.y, false, false, forAttacker);
			counter++;
		}

		// Attacker small melee
		foreach (WorldUnitData uData in attackerMeleeSmall)
		{
			// Check iterator
			if (counter > attackerTiles.Count - 1) break;
			// Get current tile
			tile = attackerTiles[counter];

			BattleGlobal.unitsMenager.CreateUnit(uData, tile.x, tile.y, false, false, forAttacker);
			counter++;
		}

		// Defender small ranged
		int counter2 = 0;
		// Defender small units use their own index over defender tiles, again ranged before melee.
		foreach (WorldUnitData uData in defenderRangedSmall)
		{
			// Check iterator
			if (counter2 > defenderTiles.Count - 1) break;
			// Get current tile
			tile = defenderTiles[counter2];

			BattleGlobal.unitsMenager.CreateUnit(uData, tile.x, tile.y, false, false, forAttacker);
			counter2++;
		}

		// Defender small melee
		foreach (WorldUnitData uData in defenderMeleeSmall)
		{
			// Check iterator
			if (counter2 > defenderTiles.Count - 1) break;
			// Get current tile
			tile = defenderTiles[counter2];

			BattleGlobal.unitsMenager.CreateUnit(uData, tile.x, tile.y, false, false, forAttacker);
			counter2++;
		}
	}
}
