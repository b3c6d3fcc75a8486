using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the two sides of a tactical battle and their units. attackerUnits and defenderUnits hold
/// the units standing on the field for each side; a unit that dies moves from there to its side's
/// defeated list, a unit that escapes leaves the field without being defeated. Summoned,
/// create-undead and charmed units are also tracked in their own lists. City walls, towers and
/// gates are not on either side: BattleGlobal keeps them. The manager also creates the units'
/// objects, deploys the armies, selects units and runs the per-turn upkeep.
/// </summary>
public class BattleUnitsMenager : MonoBehaviour
{
	public static WorldArmyData attacker;
	public static WorldArmyData defender;
	public static WorldTileData attackerTile;
	public static WorldTileData defenderTile;

	/// <summary>
	/// The army that the last developer-spawned unit was given to.
	/// </summary>
	public static WorldArmyData armyToAddFakeUnit;

	public static List<BattleUnit> attackerUnits = new List<BattleUnit>();
	public static List<BattleUnit> defenderUnits = new List<BattleUnit>();
	public static List<BattleUnit> attackerDefeatedUnits = new List<BattleUnit>();
	public static List<BattleUnit> defenderDefeatedUnits = new List<BattleUnit>();
	public static List<BattleUnit> attackerSummonedUnits = new List<BattleUnit>();
	public static List<BattleUnit> defenderSummonedUnits = new List<BattleUnit>();
	/// <summary>
	/// Units of the opposite side that this side's create-undead attacks killed.
	/// </summary>
	public static List<BattleUnit> attackerCreateUndeadUnits = new List<BattleUnit>();
	public static List<BattleUnit> defenderCreateUndeadUnits = new List<BattleUnit>();
	public static List<BattleUnit> charmedUnits = new List<BattleUnit>();

	public static BattleUnit selectedUnit;
	public static BattleUnit lastSelectedUnit;
	public static BattleUnit hoverUnit;

	public static bool someoneIsMoving;
	public static bool someoneIsAttacking;

	/// <summary>
	/// Prefab of a battle unit: a BattleUnit with a child named "collider"; the squad's models are
	/// spawned under it.
	/// </summary>
	public GameObject unitTemplate;
	public Material stonedMaterial;
	public GameObject stonedPuffParticle;
	public GameObject teleportationParticlesStart;
	public GameObject teleportationParticlesDestination;
	/// <summary>
	/// Rows at each map edge where a side may deploy.
	/// </summary>
	public int deployRows = 3;
	/// <summary>
	/// Seconds a gate stays open for a defender walking through it.
	/// </summary>
	public float gateOpenTime = 1f;

	#region unit lists
	public static List<BattleUnit> AttackerAliveUnits
	{
		get { return attackerUnits.Where(u => u != null && u.IsAlive).ToList(); }
	}

	public static List<BattleUnit> DefenderAliveUnits
	{
		get { return defenderUnits.Where(u => u != null && u.IsAlive).ToList(); }
	}

	public static List<BattleUnit> AllAliveUnits
	{
		get
		{
			List<BattleUnit> result = AttackerAliveUnits;
			result.AddRange(DefenderAliveUnits);
			return result;
		}
	}

	/// <summary>
	/// Every unit of the battle, on the field or defeated.
	/// </summary>
	public static List<BattleUnit> AllUnits
	{
		get
		{
			return attackerUnits.Concat(defenderUnits).Concat(attackerDefeatedUnits).Concat(defenderDefeatedUnits)
				.Where(u => u != null).Distinct().ToList();
		}
	}

	public static bool AttackerIsDead
	{
		get { return AttackerAliveUnits.Count == 0; }
	}

	public static bool DefenderIsDead
	{
		get { return DefenderAliveUnits.Count == 0; }
	}

	/// <summary>
	/// A 2x2 attacker needs a breach two wall segments wide.
	/// </summary>
	public static bool AttackerHasHugeUnit
	{
		get { return AttackerAliveUnits.Any(u => u.Stats.size == UnitSize.S2x2); }
	}

	/// <summary>
	/// Attackers standing beyond the city walls (the defenders' side of the wall row).
	/// </summary>
	public static List<BattleUnit> AttackersInsideWalls
	{
		get
		{
			if (!BattleGlobal.isDefendCityBattle || BattleGlobal.me == null || BattleGlobal.me.walls == null || BattleGlobal.me.walls.Count == 0)
			{
				return new List<BattleUnit>();
			}
			return AttackerAliveUnits.Where(u => u.position.tiles.Any(t => t != null && t.y > BattleGlobal.wallYLimit)).ToList();
		}
	}

	public static List<BattleUnit> AttackersThatCanCrossWall
	{
		get { return AttackerAliveUnits.Where(u => u.CanCrossWalls).ToList(); }
	}

	public static List<BattleUnit> AttackersThatCanDestroyWall
	{
		get { return AttackerAliveUnits.Where(u => u.CanDamageWalls).ToList(); }
	}

	/// <summary>
	/// The units on the field of the faction's side (none for a faction that is not fighting);
	/// aliveOnly leaves out units whose hit points are gone but that are not removed yet.
	/// </summary>
	public static List<BattleUnit> GetFactionUnits(WorldFaction faction, bool aliveOnly = false)
	{
		List<BattleUnit> side;
		if (attacker != null && faction == attacker.faction)
		{
			side = attackerUnits;
		}
		else if (defender != null && faction == defender.faction)
		{
			side = defenderUnits;
		}
		else
		{
			return new List<BattleUnit>();
		}
		return side.Where(u => u != null && (!aliveOnly || u.IsAlive)).ToList();
	}

	public static List<BattleUnit> GetOppositeUnits(WorldFaction faction)
	{
		if (attacker != null && faction == attacker.faction)
		{
			return GetFactionUnits(defender.faction);
		}
		if (attacker != null)
		{
			return GetFactionUnits(attacker.faction);
		}
		return new List<BattleUnit>();
	}

	/// <summary>
	/// The units of the side the unit is fighting against. The side is the list the unit is in
	/// (a charmed unit fights for its new side); a unit on neither list, such as a wall, belongs
	/// to its army's faction.
	/// </summary>
	public static List<BattleUnit> GetOppositeUnits(BattleUnit unit, bool aliveOnly = false)
	{
		List<BattleUnit> side;
		if (attackerUnits.Contains(unit) || attackerDefeatedUnits.Contains(unit))
		{
			side = defenderUnits;
		}
		else if (defenderUnits.Contains(unit) || defenderDefeatedUnits.Contains(unit))
		{
			side = attackerUnits;
		}
		else if (attacker != null && unit != null && unit.worldUnit != null && unit.worldUnit.army != null && unit.worldUnit.army.faction == attacker.faction)
		{
			side = defenderUnits;
		}
		else
		{
			side = attackerUnits;
		}
		return side.Where(u => u != null && (!aliveOnly || u.IsAlive)).ToList();
	}

	public static WorldArmyData GetOppositeArmy(WorldArmyData army)
	{
		return army == attacker ? defender : attacker;
	}
	#endregion

	#region creating units
	/// <summary>
	/// Places the two armies: units with a fixed deploy tile first, then the computer's side and,
	/// with DeployMode.SMART, the player's side automatically; with STANDARD the player places
	/// the units on the deploy panel and whatever is left is placed automatically afterwards. The
	/// deploy rows stay marked, for units that come back to life during the battle.
	/// </summary>
	public IEnumerator DeployArmies(int width, int height, DeployMode mode)
	{
		attacker = WorldCombatManager.attacker;
		defender = WorldCombatManager.defender;
		attackerTile = attacker != null ? attacker.Tile : null;
		defenderTile = defender != null ? defender.Tile : null;
		attackerUnits.Clear();
		defenderUnits.Clear();
		attackerDefeatedUnits.Clear();
		defenderDefeatedUnits.Clear();
		attackerSummonedUnits.Clear();
		defenderSummonedUnits.Clear();
		attackerCreateUndeadUnits.Clear();
		defenderCreateUndeadUnits.Clear();
		charmedUnits.Clear();
		selectedUnit = null;
		lastSelectedUnit = null;
		hoverUnit = null;
		someoneIsMoving = false;
		someoneIsAttacking = false;

		int rows = Mathf.Clamp(deployRows, 1, height / 2);
		foreach (BattleTile tile in BattleGlobal.tiles)
		{
			tile.AttackerDeployEnabled = tile.y < rows;
			tile.DefenderDeployEnabled = tile.y >= height - rows;
		}

		foreach (WorldArmyData army in new WorldArmyData[] { attacker, defender })
		{
			if (army == null)
			{
				continue;
			}
			foreach (WorldUnitData u in army.units)
			{
				u.deployed = false;
			}
			foreach (WorldUnitData u in DeployableUnits(army).Where(u => u.directDeploy != null))
			{
				BattleTile tile = GetTile(u.directDeploy.x, u.directDeploy.y);
				if (tile != null && CanPlace(u, tile, null))
				{
					CreateUnit(u, tile);
				}
			}
		}

		foreach (WorldArmyData army in new WorldArmyData[] { attacker, defender })
		{
			if (army == null)
			{
				continue;
			}
			if (army.faction.isControledByPlayer && mode == DeployMode.STANDARD && DeployableUnits(army).Any(u => !u.deployed))
			{
				BattleGlobal.deployMode = true;
				BattleGUI.me.deployPanel.gameObject.SetActive(true);
				BattleGUI.me.deployPanel.Show(army);
				while (BattleGlobal.deployMode)
				{
					yield return null;
				}
				BattleGUI.me.deployPanel.Hide();
			}
			DeployAuto(army);
		}

		BattleGlobal.deployMode = false;
		RefreshUnitsRanks();
		yield break;
	}

	private static IEnumerable<WorldUnitData> DeployableUnits(WorldArmyData army)
	{
		return army.units.Where(u => u.stats.type != UnitType.SHIP && u.stats.hitPoints > 0 && !BattleGlobal.attackersToEscape.Contains(u) && !BattleGlobal.defendersToEscape.Contains(u));
	}

	/// <summary>
	/// Places the army's units that are not on the field yet: big units first, melee units on the
	/// rows nearest the enemy and ranged units behind them, each as near the middle as possible.
	/// </summary>
	private void DeployAuto(WorldArmyData army)
	{
		bool isAttacker = army == attacker;
		int width = BattleGlobal.tiles.GetLength(0);
		List<WorldUnitData> toPlace = DeployableUnits(army).Where(u => !u.deployed)
			.OrderByDescending(u => u.stats.size == UnitSize.S2x2)
			.ThenByDescending(u => u.GetUnitStrength(false)).ToList();
		foreach (WorldUnitData u in toPlace)
		{
			bool front = !u.HasRanged;
			List<BattleTile> candidates = new List<BattleTile>();
			foreach (BattleTile t in BattleGlobal.tiles)
			{
				if (CanPlace(u, t, isAttacker))
				{
					candidates.Add(t);
				}
			}
			if (candidates.Count == 0)
			{
				continue;
			}
			BattleTile best = candidates
				.OrderByDescending(t => (isAttacker == front) ? t.y : -t.y)
				.ThenBy(t => Mathf.Abs(t.x - (width - 1) / 2f))
				.First();
			CreateUnit(u, best);
		}
	}

	/// <summary>
	/// Whether the unit fits on the tile: every tile of its footprint free and, for a side,
	/// open for that side's deployment.
	/// </summary>
	private static bool CanPlace(WorldUnitData unit, BattleTile tile, bool? forAttacker)
	{
		foreach (BattleTile t in Footprint(unit.stats.size, tile))
		{
			if (t == null || t.unit != null || t.disabled || t.Obstacle)
			{
				return false;
			}
			if (forAttacker == true && !t.AttackerDeployEnabled)
			{
				return false;
			}
			if (forAttacker == false && !t.DefenderDeployEnabled)
			{
				return false;
			}
		}
		return true;
	}

	private static List<BattleTile> Footprint(UnitSize size, BattleTile tile)
	{
		List<BattleTile> result = new List<BattleTile>();
		result.Add(tile);
		if (tile == null)
		{
			return result;
		}
		switch (size)
		{
			case UnitSize.S2x1:
				result.Add(tile.right);
				break;
			case UnitSize.S2x2:
				result.Add(tile.up);
				result.Add(tile.upRight);
				result.Add(tile.right);
				break;
		}
		return result;
	}

	private static BattleTile GetTile(int x, int y)
	{
		BattleTile[,] tiles = BattleGlobal.Tiles;
		if (tiles == null || x < 0 || y < 0 || x >= tiles.GetLength(0) || y >= tiles.GetLength(1))
		{
			return null;
		}
		return tiles[x, y];
	}

	/// <summary>
	/// Deploys one of the armies' units on the tile (when it fits there) and marks it deployed.
	/// </summary>
	public BattleUnit CreateUnit(WorldUnitData unit, BattleTile tile)
	{
		if (unit == null || tile == null || !CanPlace(unit, tile, null))
		{
			return null;
		}
		bool isAttacker = unit.army == attacker;
		BattleUnit result = Spawn(unit, tile, isAttacker);
		unit.deployed = true;
		return result;
	}

	/// <summary>
	/// Puts a unit on the field at x, y. Its side is the side of its army, or, with forceSide,
	/// the attacker's when isAttacker is set and the defender's otherwise; a unit without an army
	/// joins the side whose turn it is. A summoned unit is given that side's army.
	/// </summary>
	public BattleUnit CreateUnit(WorldUnitData unit, int x, int y, bool summoned = false, bool forceSide = false, bool isAttacker = false)
	{
		BattleTile tile = GetTile(x, y);
		if (unit == null || tile == null)
		{
			return null;
		}
		bool side;
		if (forceSide)
		{
			side = isAttacker;
		}
		else if (unit.army != null && (unit.army == attacker || unit.army == defender))
		{
			side = unit.army == attacker;
		}
		else
		{
			side = BattleTurnControl.currentFaction == BattleTurnControl.attackerFaction;
		}
		if (summoned || unit.army == null)
		{
			unit.army = side ? attacker : defender;
		}
		BattleUnit result = Spawn(unit, tile, side);
		if (!summoned)
		{
			unit.deployed = true;
		}
		return result;
	}

	/// <summary>
	/// Creates a wall, tower or gate of a besieged city where the wall prefab has it. It belongs
	/// to neither side's list; BattleGlobal keeps it.
	/// </summary>
	public BattleUnit CreateWallUnit(WorldUnitData unit, Vector3 position)
	{
		BattleTile tile = GetTile(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));
		if (tile == null)
		{
			return null;
		}
		BattleUnit result = BuildUnit(unit, tile, Quaternion.Euler(0f, 180f, 0f));
		result.transform.position = new Vector3(position.x, tile.transform.position.y, position.z);
		return result;
	}

	private BattleUnit Spawn(WorldUnitData unit, BattleTile tile, bool isAttacker)
	{
		BattleUnit result = BuildUnit(unit, tile, Quaternion.Euler(0f, isAttacker ? 0f : 180f, 0f));
		if (isAttacker)
		{
			attackerUnits.Add(result);
		}
		else
		{
			defenderUnits.Add(result);
		}
		if (BattleGlobal.battleProjector != null && BattleGlobal.everythingReady)
		{
			BattleGlobal.battleProjector.MarkTile(result, true);
		}
		return result;
	}

	private BattleUnit BuildUnit(WorldUnitData unit, BattleTile tile, Quaternion rotation)
	{
		GameObject go = Instantiate(unitTemplate, tile.transform.position, Quaternion.identity) as GameObject;
		go.name = "BUnit " + unit.stats.name;
		go.SetActive(true);
		BattleUnit result = go.GetComponent<BattleUnit>();
		GameObject members = UnitSpawnInfo.SpawnBattle(go.transform, unit.spawn, Mathf.Max(1, unit.stats.maxSquadCount), unit.stats.size, rotation);
		result.membersParent = members.transform;
		result.Initialize(unit, tile);
		unit.stats.battleUnit = result;
		unit.stats.startingSquadCount = unit.stats.squadCount;
		if (unit.army != null && unit.army.faction != null)
		{
			result.SetEmblemColor();
		}
		return result;
	}

	/// <summary>
	/// Developer tool: puts a unit of the template id on the tile for the attacker or the
	/// defender; it is not added to the world army.
	/// </summary>
	public void AddFakeUnit(int x, int y, int id, bool forAttacker)
	{
		WorldUnitTemplate template;
		if (!Singleton<WorldArmyManager>.Me.unitsTemplate.TryGetValue(id, out template))
		{
			return;
		}
		armyToAddFakeUnit = forAttacker ? attacker : defender;
		WorldUnitData data = new WorldUnitData(template);
		data.army = armyToAddFakeUnit;
		BattleTile tile = GetTile(x, y);
		if (tile == null || !CanPlace(data, tile, null))
		{
			return;
		}
		BattleUnit u = CreateUnit(data, x, y, false, true, forAttacker);
		if (u != null)
		{
			foreach (Aura a in u.Stats.auras)
			{
				a.Activate(u);
			}
			RefreshAuras();
		}
	}
	#endregion

	#region removing units
	public void RemoveUnit(BattleUnit unit, UnitRemoveCause cause)
	{
		StartCoroutine(RemoveUnitCoroutine(unit, cause));
	}

	/// <summary>
	/// Takes a dead unit (or a destroyed wall) off the field: its tiles are freed, its auras end
	/// and, unless it was dismissed, it moves to its side's defeated list. When a side has no
	/// living unit left the battle ends.
	/// </summary>
	public IEnumerator RemoveUnitCoroutine(BattleUnit unit, UnitRemoveCause cause)
	{
		if (unit == null || attackerDefeatedUnits.Contains(unit) || defenderDefeatedUnits.Contains(unit))
		{
			yield break;
		}
		if (selectedUnit == unit)
		{
			DeselectUnit();
		}
		if (hoverUnit == unit)
		{
			hoverUnit = null;
		}
		if (BattleGlobal.me != null && IsCityWallPart(unit))
		{
			RemoveWallPart(unit);
			yield break;
		}
		unit.Stats.ClearAuras();
		if (BattleGlobal.battleProjector != null)
		{
			BattleGlobal.battleProjector.UnMarkTile(unit, true);
		}
		FreeTiles(unit);
		bool defeated = cause != UnitRemoveCause.DISSMISS;
		if (attackerUnits.Remove(unit) && defeated)
		{
			attackerDefeatedUnits.Add(unit);
		}
		else if (defenderUnits.Remove(unit) && defeated)
		{
			defenderDefeatedUnits.Add(unit);
		}
		if (BattleTurnControl.attackerFaction != null)
		{
			BattleTurnControl.attackerFaction.unitsToEscape.Remove(unit);
		}
		if (BattleTurnControl.defenderFaction != null)
		{
			BattleTurnControl.defenderFaction.unitsToEscape.Remove(unit);
		}
		if (unit.unitCollider != null)
		{
			unit.unitCollider.enabled = false;
		}
		RefreshAuras();
		yield return null;
		CheckBattleEnd();
	}

	private static bool IsCityWallPart(BattleUnit unit)
	{
		BattleGlobal g = BattleGlobal.me;
		return (g.walls != null && g.walls.Contains(unit)) || (g.gates != null && g.gates.Contains(unit)) || (g.towers != null && g.towers.Contains(unit));
	}

	private void RemoveWallPart(BattleUnit unit)
	{
		BattleGlobal g = BattleGlobal.me;
		BattleTile tile = unit.position.Tile;
		FreeTiles(unit);
		g.walls.Remove(unit);
		if (g.gates != null)
		{
			g.gates.Remove(unit);
		}
		if (g.towers != null)
		{
			g.towers.Remove(unit);
		}
		if (g.destroyedWallObjects == null)
		{
			g.destroyedWallObjects = new List<BattleTile>();
		}
		if (!g.destroyedWallObjects.Contains(tile))
		{
			g.destroyedWallObjects.Add(tile);
		}
		BattleGlobal.wallBreached = true;
		foreach (WallTile wt in g.wallTiles)
		{
			if (WorldCombatManager.battleTile != null && WorldCombatManager.battleTile.worldFeature is WFCity)
			{
				wt.Refresh();
			}
			else
			{
				wt.FakeRefresh();
			}
		}
		Destroy(unit.gameObject);
	}

	private static void FreeTiles(BattleUnit unit)
	{
		if (unit.position == null)
		{
			return;
		}
		foreach (BattleTile t in unit.position.tiles)
		{
			if (t != null && t.unit == unit)
			{
				t.unit = null;
			}
		}
	}

	private void CheckBattleEnd()
	{
		if (BattleGlobal.battleEnded || BattleGlobal.me == null || BattleGlobal.deployMode || !BattleGlobal.everythingReady)
		{
			return;
		}
		if (AttackerIsDead || DefenderIsDead)
		{
			BattleGlobal.me.StartCoroutine(BattleGlobal.me.EndBattle());
		}
	}

	/// <summary>
	/// At the end of a battle: units still on the field without hit points are taken off it, and
	/// the defeated units leave their world armies.
	/// </summary>
	public void RemoveDeadUnits()
	{
		foreach (BattleUnit u in attackerUnits.Concat(defenderUnits).Where(u => u != null && !u.IsAlive).ToList())
		{
			FreeTiles(u);
			if (attackerUnits.Remove(u))
			{
				attackerDefeatedUnits.Add(u);
			}
			else if (defenderUnits.Remove(u))
			{
				defenderDefeatedUnits.Add(u);
			}
		}
		foreach (BattleUnit u in attackerDefeatedUnits.Concat(defenderDefeatedUnits).ToList())
		{
			if (attackerSummonedUnits.Contains(u) || defenderSummonedUnits.Contains(u))
			{
				continue;
			}
			WorldArmyData army = u.worldUnit.army;
			if (army != null && army.units.Contains(u.worldUnit))
			{
				Singleton<WorldArmyManager>.Me.RemoveUnit(u.worldUnit, UnitRemoveCause.DAMAGE, false);
			}
		}
	}

	/// <summary>
	/// At the end of a battle summoned units vanish: they leave the field and the defeated lists,
	/// and any world army they were put in.
	/// </summary>
	public void Unsummoning()
	{
		foreach (BattleUnit u in attackerSummonedUnits.Concat(defenderSummonedUnits).Where(u => u != null).ToList())
		{
			if (u.IsAlive)
			{
				u.Stats.ClearAuras();
			}
			FreeTiles(u);
			attackerUnits.Remove(u);
			defenderUnits.Remove(u);
			attackerDefeatedUnits.Remove(u);
			defenderDefeatedUnits.Remove(u);
			if (u.worldUnit.army != null && u.worldUnit.army.units.Contains(u.worldUnit))
			{
				u.worldUnit.army.units.Remove(u.worldUnit);
			}
			if (u.gameObject != null)
			{
				u.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Checks that the unit can still stand on the battle's ground (a unit over water or in the
	/// air needs to fly, swim or walk on water). It also refreshes whether the unit flies. With
	/// remove, a unit that cannot stand there falls and is lost.
	/// </summary>
	public bool CheckArmyWalkable(BattleUnit unit, bool remove = false)
	{
		if (unit == null || !unit.IsAlive)
		{
			return true;
		}
		unit.isFlying = unit.IsFlayer;
		bool canStand;
		switch (BattleGlobal.battleTerrain)
		{
			case BattleTerrainType.AIR:
				canStand = unit.worldUnit.HasFlying;
				break;
			case BattleTerrainType.SEA:
				canStand = unit.worldUnit.HasFlying || unit.Stats.type == UnitType.SHIP
					|| unit.worldUnit.movement.type == UnitMovementType.WATER || unit.worldUnit.movement.type == UnitMovementType.AMPHIBIAN
					|| unit.Stats.HasAbility(SpecialAbility.WaterWalking);
				break;
			default:
				canStand = true;
				break;
		}
		if (!canStand && remove)
		{
			unit.Stats.hitPoints = 0;
			StartCoroutine(unit.UpdateSquadCount(0, true));
			RemoveUnit(unit, UnitRemoveCause.WALKABILITY_LOOSE);
		}
		return canStand;
	}
	#endregion

	#region escape
	/// <summary>
	/// Orders the unit to leave the battle: it gives up its movement and leaves at the start of
	/// its side's next turn (ExecuteUnitEscape), if it is still alive then.
	/// </summary>
	public IEnumerator UnitEscape(BattleUnit unit)
	{
		if (unit == null || BattleGlobal.me == null || !BattleGlobal.me.UnitCanEscape(unit))
		{
			yield break;
		}
		WorldFaction faction = attackerUnits.Contains(unit) ? BattleTurnControl.attackerFaction : BattleTurnControl.defenderFaction;
		if (!faction.unitsToEscape.Contains(unit))
		{
			faction.unitsToEscape.Add(unit);
		}
		unit.CurrentMovementPoints = 0;
		if (selectedUnit == unit)
		{
			DeselectUnit();
		}
		if (BattleGlobal.battleProjector != null)
		{
			BattleGlobal.battleProjector.MarkTile(unit, TileColorEnum.NO_POINTS);
		}
		if (BattleTurnControl.currentFaction != null && BattleTurnControl.currentFaction.isControledByPlayer)
		{
			SelectNextUnit(false);
		}
		yield break;
	}

	/// <summary>
	/// The unit leaves the field for the escape tile of its side; it is not defeated. The battle
	/// ends when a side has nobody left.
	/// </summary>
	public IEnumerator ExecuteUnitEscape(BattleUnit unit)
	{
		BattleTurnControl.attackerFaction.unitsToEscape.Remove(unit);
		BattleTurnControl.defenderFaction.unitsToEscape.Remove(unit);
		if (unit == null || !unit.IsAlive)
		{
			yield break;
		}
		bool isAttacker = attackerUnits.Contains(unit);
		if (selectedUnit == unit)
		{
			DeselectUnit();
		}
		unit.Stats.ClearAuras();
		if (BattleGlobal.battleProjector != null)
		{
			BattleGlobal.battleProjector.UnMarkTile(unit, true);
		}
		FreeTiles(unit);
		if (isAttacker)
		{
			attackerUnits.Remove(unit);
			if (!attackerSummonedUnits.Contains(unit) && !BattleGlobal.attackersToEscape.Contains(unit.worldUnit))
			{
				BattleGlobal.attackersToEscape.Add(unit.worldUnit);
				BattleGlobal.numberOfAttackersThatCanEscape--;
			}
		}
		else
		{
			defenderUnits.Remove(unit);
			if (!defenderSummonedUnits.Contains(unit) && !BattleGlobal.defendersToEscape.Contains(unit.worldUnit))
			{
				BattleGlobal.defendersToEscape.Add(unit.worldUnit);
			}
		}
		unit.gameObject.SetActive(false);
		RefreshAuras();
		yield return null;
		CheckBattleEnd();
	}
	#endregion

	#region selection
	/// <summary>
	/// Selects the unit: it is highlighted, a player's unit shows where it can move, and with
	/// centerCamera the camera moves over it.
	/// </summary>
	public void SelectUnit(BattleUnit unit, bool centerCamera = true)
	{
		if (unit == null || !unit.IsAlive)
		{
			return;
		}
		if (selectedUnit != null && selectedUnit != unit && selectedUnit.selectionDisc != null)
		{
			selectedUnit.selectionDisc.SetActive(false);
		}
		selectedUnit = unit;
		lastSelectedUnit = unit;
		if (unit.selectionDisc != null)
		{
			unit.selectionDisc.SetActive(true);
		}
		if (BattleGlobal.mouseInput != null && unit.IsPlayer && BattleTurnControl.IsPlayerTurn)
		{
			BattleGlobal.mouseInput.HideUnitMovementRange();
			BattleGlobal.mouseInput.HandleUnitMovementRange(unit);
		}
		else if (BattleGlobal.battleProjector != null)
		{
			BattleGlobal.battleProjector.SelectUnit(unit);
			BattleGlobal.battleProjector.StartCoroutine(BattleGlobal.battleProjector.Applier());
		}
		if (BattleGlobal.battleGUI != null && BattleGlobal.battleGUI.rightMiniPanel != null)
		{
			BattleGlobal.battleGUI.rightMiniPanel.ShowPanel(unit);
		}
		if (centerCamera)
		{
			CenterCameraOn(unit);
		}
	}

	public void DeselectUnit()
	{
		if (selectedUnit != null && selectedUnit.selectionDisc != null)
		{
			selectedUnit.selectionDisc.SetActive(false);
		}
		selectedUnit = null;
		if (BattleGlobal.mouseInput != null)
		{
			BattleGlobal.mouseInput.HideUnitMovementRange();
		}
		if (BattleGlobal.battleGUI != null && BattleGlobal.battleGUI.rightMiniPanel != null)
		{
			BattleGlobal.battleGUI.rightMiniPanel.HidePanel();
		}
	}

	/// <summary>
	/// Selects the player's next unit, in list order after the current one, that can still act.
	/// When no other unit can act, the current one stays selected if it still can, unless force
	/// is set; otherwise the selection is cleared.
	/// </summary>
	public void SelectNextUnit(bool force)
	{
		SelectOther(1, force);
	}

	public void SelectPrevioustUnit()
	{
		SelectOther(-1, false);
	}

	private void SelectOther(int step, bool force)
	{
		if (BattleTurnControl.currentFaction == null || !BattleTurnControl.IsPlayerTurn)
		{
			return;
		}
		List<BattleUnit> units = GetFactionUnits(BattleTurnControl.playerFaction, true);
		BattleUnit current = selectedUnit != null ? selectedUnit : lastSelectedUnit;
		int start = units.IndexOf(current);
		for (int i = 1; i <= units.Count; i++)
		{
			int index = ((start < 0 ? (step > 0 ? -1 : 0) : start) + step * i) % units.Count;
			if (index < 0)
			{
				index += units.Count;
			}
			BattleUnit candidate = units[index];
			if (candidate != current && CanAct(candidate))
			{
				SelectUnit(candidate);
				return;
			}
		}
		if (!force && current != null && units.Contains(current) && CanAct(current))
		{
			SelectUnit(current);
			return;
		}
		DeselectUnit();
	}

	private static bool CanAct(BattleUnit unit)
	{
		return unit.IsAlive && unit.Stats.localFlags[4] <= 0 && unit.Stats.localFlags[5] <= 0 && unit.CurrentMovementPoints >= 1000
			&& !BattleTurnControl.currentFaction.unitsToEscape.Contains(unit);
	}

	/// <summary>
	/// Moves the active camera sideways so that the point of the ground it looks at is the unit.
	/// </summary>
	private static void CenterCameraOn(BattleUnit unit)
	{
		if (BattleGlobal.cameraControl == null || BattleGlobal.cameraControl.activeCamera == null)
		{
			return;
		}
		Transform cam = BattleGlobal.cameraControl.activeCamera.transform;
		Vector3 target = unit.transform.position;
		Vector3 forward = cam.forward;
		Vector3 focus;
		if (forward.y < -0.01f)
		{
			float distance = (target.y - cam.position.y) / forward.y;
			focus = cam.position + forward * distance;
		}
		else
		{
			focus = new Vector3(cam.position.x, target.y, cam.position.z);
		}
		Vector3 shift = target - focus;
		shift.y = 0f;
		cam.position += shift;
	}

	/// <summary>
	/// Puts the unit's marks back on the tiles it stands on now, after it was moved without
	/// walking (teleport, swap).
	/// </summary>
	public void AttachUnitMarker(BattleUnit unit)
	{
		if (unit == null || unit.position == null)
		{
			return;
		}
		foreach (BattleTile t in unit.position.tiles)
		{
			if (t != null)
			{
				t.unit = unit;
			}
		}
		if (BattleGlobal.battleProjector != null)
		{
			BattleGlobal.battleProjector.DeselectUnit();
		}
		if (unit.selectionDisc != null)
		{
			unit.selectionDisc.transform.position = new Vector3(unit.transform.position.x, BattleGlobal.SampleHeight(unit.transform.position), unit.transform.position.z);
		}
	}
	#endregion

	#region turns
	/// <summary>
	/// Start of the current faction's turn: its units get their movement back, their spells and
	/// poison and bleeding work on them.
	/// </summary>
	public IEnumerator OnTurnStart()
	{
		List<BattleUnit> units = GetFactionUnits(BattleTurnControl.currentFaction, true);
		foreach (BattleUnit u in units)
		{
			u.CurrentMovementPoints = (int)u.ModifiedMaxMovementPoints;
			u.cantDoAnythingElse = false;
		}
		foreach (BattleUnit u in units)
		{
			if (u == null || !u.IsAlive)
			{
				continue;
			}
			yield return StartCoroutine(u.ApplyEffects());
			AttackResults damage = DamageOverTime(u.Stats);
			if (damage != null)
			{
				yield return StartCoroutine(u.SpellDamage(damage));
			}
		}
		RefreshColliders();
	}

	/// <summary>
	/// Rolls the poison dice and bleeding dice on the stats; bleeding dice run out after their
	/// duration. Null when nothing was rolled.
	/// </summary>
	private static AttackResults DamageOverTime(D20Stats stats)
	{
		List<DamageDie> dice = new List<DamageDie>(stats.poisonDice);
		for (int i = stats.bleedingDice.Count - 1; i >= 0; i--)
		{
			dice.Add(stats.bleedingDice[i].damageDie);
			stats.bleedingDice[i].duration--;
			if (stats.bleedingDice[i].duration <= 0)
			{
				stats.bleedingDice.RemoveAt(i);
			}
		}
		if (dice.Count == 0)
		{
			return null;
		}
		AttackResults results = new AttackResults();
		results.defender = stats;
		foreach (DamageDie die in dice)
		{
			int roll = die.damageBonus;
			for (int n = 0; n < die.count; n++)
			{
				roll += D20Utils.MakeDamageRoll(die.dieType);
			}
			roll = Mathf.Max(0, roll);
			if (!results.damages.ContainsKey(die.weaponType))
			{
				results.damages.Add(die.weaponType, new Dictionary<DamageType, int>());
			}
			Dictionary<DamageType, int> byType = results.damages[die.weaponType];
			int old;
			byType.TryGetValue(die.damageType, out old);
			byType[die.damageType] = old + roll;
			results.totalDamage += roll;
		}
		return results;
	}

	/// <summary>
	/// End of the current faction's turn: attacks of opportunity are available again.
	/// </summary>
	public void OnTurnEnd()
	{
		foreach (BattleUnit u in AllAliveUnits)
		{
			u.attackOfOpportunityDone = false;
		}
		hoverUnit = null;
	}
	#endregion

	#region upkeep
	/// <summary>
	/// Recomputes which auras reach which units, after units moved, appeared or left.
	/// </summary>
	public void RefreshAuras()
	{
		List<BattleUnit> units = AllAliveUnits;
		foreach (BattleUnit u in units)
		{
			u.Stats.ClearAuras();
		}
		foreach (BattleUnit u in units)
		{
			u.Stats.ReactivateAuras(u);
		}
	}

	/// <summary>
	/// Only living units can be clicked.
	/// </summary>
	public void RefreshColliders()
	{
		foreach (BattleUnit u in AllUnits)
		{
			if (u.unitCollider != null)
			{
				u.unitCollider.enabled = u.IsAlive;
			}
		}
	}

	/// <summary>
	/// Opens the city gates for a defender walking through and closes them when it has passed.
	/// </summary>
	public IEnumerator PlayGates()
	{
		if (BattleGlobal.me == null || BattleGlobal.me.gates == null)
		{
			yield break;
		}
		List<BattleUnit> gates = BattleGlobal.me.gates.Where(g => g != null).ToList();
		foreach (BattleUnit gate in gates)
		{
			StartCoroutine(gate.PlayGate(true));
		}
		yield return new WaitForSeconds(gateOpenTime);
		while (someoneIsMoving)
		{
			yield return null;
		}
		foreach (BattleUnit gate in gates.Where(g => g != null))
		{
			StartCoroutine(gate.PlayGate(false));
		}
	}

	/// <summary>
	/// For the battle AI: each living unit's threat, its expected damage per round relative to
	/// the most dangerous unit of the battle (0 to 1).
	/// </summary>
	public void CalculateThreatLevels()
	{
		List<BattleUnit> units = AllAliveUnits;
		float max = 0f;
		Dictionary<BattleUnit, float> values = new Dictionary<BattleUnit, float>();
		foreach (BattleUnit u in units)
		{
			float value = Mathf.Max(0f, u.Stats.TheNehanFormula * u.Stats.squadCount);
			values[u] = value;
			max = Mathf.Max(max, value);
		}
		foreach (BattleUnit u in units)
		{
			u.threatLevel = max > 0f ? values[u] / max : 0f;
			u.tempThreatLevel = Mathf.RoundToInt(u.threatLevel * 100f);
		}
	}

	/// <summary>
	/// For the battle AI: each living unit's melee, ranged, tank and support values, scaled 0 to
	/// 1 against the best unit of the battle; the ranks start from them and the best spell for
	/// each role is forgotten.
	/// </summary>
	public void RefreshUnitsRanks()
	{
		List<BattleUnit> units = AllAliveUnits;
		List<AttackType> ranged = new List<AttackType> { AttackType.RangedNormal, AttackType.RangedMagical, AttackType.RangedBreath };
		float maxMelee = 0f, maxRanged = 0f, maxTank = 0f, maxSupport = 0f;
		foreach (BattleUnit u in units)
		{
			u.meleeValue = u.Stats.TheNehanFormulaMelee() * u.Stats.squadCount;
			u.rangedValue = u.Stats.HasRanged ? u.Stats.TheNehanFormulaVariable(ranged) * u.Stats.squadCount : 0f;
			u.tankValue = u.Stats.TankValue;
			u.supportValue = u.Stats.SupportValue;
			maxMelee = Mathf.Max(maxMelee, u.meleeValue);
			maxRanged = Mathf.Max(maxRanged, u.rangedValue);
			maxTank = Mathf.Max(maxTank, u.tankValue);
			maxSupport = Mathf.Max(maxSupport, u.supportValue);
		}
		foreach (BattleUnit u in units)
		{
			u.meleeValue = maxMelee > 0f ? u.meleeValue / maxMelee : 0f;
			u.rangedValue = maxRanged > 0f ? u.rangedValue / maxRanged : 0f;
			u.tankValue = maxTank > 0f ? u.tankValue / maxTank : 0f;
			u.supportValue = maxSupport > 0f ? u.supportValue / maxSupport : 0f;
			u.meleeRank = u.meleeValue;
			u.rangedRank = u.rangedValue;
			u.tankRank = u.tankValue;
			u.supportRank = u.supportValue;
			u.finalRank = Mathf.Max(Mathf.Max(u.meleeRank, u.rangedRank), Mathf.Max(u.tankRank, u.supportRank));
			u.maxSpellMelee = 0f;
			u.maxSpellRanged = 0f;
			u.maxSpellTank = 0f;
			u.maxSpellSupport = 0f;
			u.meleeSpell = null;
			u.rangedSpell = null;
			u.tankSpell = null;
			u.supportSpell = null;
		}
	}
	#endregion
}
