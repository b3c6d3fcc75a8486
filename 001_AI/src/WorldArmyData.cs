/*
 * Holds one army on the world map: its units, position, movement budget and orders, and it drives
 * the army's movement. Aggregate properties combine unit values. When any unit has
 * movement.forceThisUnit set, most of them count only those units; otherwise they count all units.
 * Move is a coroutine that resets state in PrepareMove, rebuilds the pathfinding graph for this
 * army with UpdateGraphForMe, finds a path with FindPath or FindPathSimple, cuts it at this turn's
 * points, charges them, animates through UpdateMove and finishes in EndMove. Movement points are
 * kept in thousandths, so one point equals one graph penalty of 1000. Setting Position or Tile on
 * a non-fake tile also moves the army's sight through UpdateVisibleTiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;

public class WorldArmyData
{
	public int id;
	public WorldUnitData leader;
	public List<WorldUnitData> units = new List<WorldUnitData>();
	/// <summary>
	/// Units busy with some task. While any exist, CanMove is false, and Move asks the player
	/// whether to interrupt them or to split the idle units off.
	/// </summary>
	public List<WorldUnitData> busyUnits = new List<WorldUnitData>();
	public WorldArmyAction armyAction;
	/// <summary>
	/// movedThisTurn is set once a move takes at least one step. CanMove then refuses further moves
	/// unless skipMovedThisTurn is set, and the next move clears skipMovedThisTurn again.
	/// </summary>
	public bool skipMovedThisTurn;
	public bool movedThisTurn;
	public bool hotOrNot;
	public WorldArmy armyGO;
	public bool isMoving;
	public bool animateMoving;
	public bool isVisible;
	/// <summary>
	/// When set, CanMove ignores an empty budget, and FindPathFromTo and FindPathSimple keep the
	/// whole path instead of cutting it at the budget. EndMove clears it.
	/// </summary>
	public bool infinityMovement;
	/// <summary>
	/// Offset from the tile centre during the move animation. UpdateMove folds it into Position at
	/// each waypoint; DisplayPosition and the height lookup read it.
	/// </summary>
	Vector3 displayPositionOffset;
	/// <summary>
	/// Height written by UpdateArmyHeight; DisplayPosition uses it in place of the tile's own y.
	/// </summary>
	float displayHeight;
	public Quaternion displayRotation;
	Vector3 position;
	WorldTileData tile;
	WorldPlaneData plane;
	public int capacity = 16;
	public bool canBeVisible = true;
	/// <summary>
	/// Per-step offsets for the animation, built from clampedTilePath. UpdateMove steers
	/// displayPositionOffset towards each one in turn.
	/// </summary>
	public List<Vector3> currentDirectionPath;
	/// <summary>
	/// The whole route, starting at the army's tile, which may span several turns. clampedTilePath
	/// holds its prefix that this turn's points can pay for.
	/// </summary>
	public List<WorldTileData> currentTilePath;
	/// <summary>
	/// Route for the path display built by FindPathLight: one entry per tile, with the turn number
	/// on leg ends and -1 elsewhere.
	/// </summary>
	public List<PathHighlightObject> currentTilePathWithCosts;
	public List<WorldTileData> clampedTilePath;
	/// <summary>
	/// When set, EndMove has the feature on Target interact with the army once the army stands on
	/// that tile.
	/// </summary>
	bool interactOnTarget;
	WorldTileData target;
	public WorldDetail destFlag;
	public WorldFaction faction;
	/// <summary>
	/// Multiplier applied to the units' view distance; it is written through the ViewDistance
	/// setter.
	/// </summary>
	int viewBonus = 1;
	bool raidingEnabled;
	public float movementSpeed = 3f;
	public AIArmyStats AIStats;
	/// <summary>
	/// Costs in thousandths of the last leg FindPathFromTo found and of the first leg.
	/// SetMovePoints deducts firstPartCost.
	/// </summary>
	uint lastPathCost, firstPartCost;
	uint lastPathCost2;
	/// <summary>
	/// End of the last leg. FindPath feeds it back as the next leg's start until it equals the
	/// destination.
	/// </summary>
	WorldTileData lastPathEndTile;
	WorldTileData lastPathEndTileLight;
	List<WorldTileData> lastTilePath;
	List<WorldTileData> lastTilePath2;
	/// <summary>
	/// Set by the A* completion callbacks and polled each frame by the path coroutines. The
	/// separate second flag lets FindPathLight's searches run apart from Move's.
	/// </summary>
	bool pathDone, pathDone2;
	bool lastPathError;
	bool lastPathError2;
	/// <summary>
	/// Filled as an out value by D20Utils.GetArmyTileWalkability in UpdateGraphForMe and
	/// CanStandHere, and read when penalties are set.
	/// </summary>
	bool flying;
	/// <summary>
	/// View radius used by the last UpdateVisibleTiles run.
	/// </summary>
	int _viewDistance;

	public WorldArmyData ()
	{
	}

	/// <summary>
	/// Builds an army on a tile. A given leader goes first into units, and unitsToAdd skips it so
	/// it is not added twice; without a leader, FindLeader picks one. In custom battle mode only
	/// the tile link is made and no AIStats is created. In every mode the army takes the next id
	/// and joins faction.armies.
	/// </summary>
	public WorldArmyData (WorldFaction faction, WorldTileData tile, List<WorldUnitData> unitsToAdd = null, WorldUnitData leaderToSet = null, bool customBattleMode = false)
	{
		if (leaderToSet != null) {
			leader = leaderToSet;
			leader.army = this;
			units.Add (leader);
		}

		if (unitsToAdd != null) {
			foreach (WorldUnitData unit in unitsToAdd) {
				if (unit == leader) {
					continue;
				}

				unit.army = this;
				units.Add (unit);
			}
		}

		if (leader == null) {
			FindLeader ();
		}

		this.faction = faction;

		if (!customBattleMode) {
			if (!tile.IsFake) {
				// Plane must be set before Position. The Position setter wraps by the plane's size
				// and looks the tile up on that plane, which in turn sets Tile and the army's
				// sight.
				Plane = tile.plane;
				Position = tile.Position;
			} else {
				// A fake tile gets no plane or position. The army is bound to it directly and kept
				// from being displayed.
				tile.army = this;
				Tile = tile;
				canBeVisible = false;
			}

			AIStats = new AIArmyStats (this);

			if (leader != null) {
				// AI identity and army type are copied from the leader.
				AIStats.AIID = leader.AIID;
				AIStats.Type = leader.AIArmyType;
			}
		} else {
			tile.army = this;
			this.tile = tile;
		}

		displayRotation = Quaternion.Euler (0, 225, 0);
		id = WorldArmyManager.armyIdCounter++;
		faction.armies.Add (this);
		isVisible = !IsCurrentPlayer ? IsInvisible : false;
		Singleton<WorldArmyManager>.Me.RefreshArmiesInvisibility ();
	}

	/// <summary>
	/// Checks run in order. With no points left, only infinityMovement lets the army move. Busy
	/// units, WAIT and both fortify orders block. Healing orders block while any unit is below max
	/// HP; once all units are healed, the getter itself resets armyAction to DEFAULT and returns
	/// true. SKIP and GOTO block only while the end-of-turn flag is Idle. Otherwise at least 1000
	/// points are needed, and one of the eight neighbours must cost no more than what is left.
	/// </summary>
	public bool CanMove {
		get {
			if (CurrentMovementPoints <= 0) {
				return infinityMovement;
			}

			if (busyUnits.Count > 0) {
				return false;
			}

			if (armyAction == WorldArmyAction.WAIT) {
				return false;
			}

			if (armyAction == WorldArmyAction.FORTIFY_FORCED) {
				return false;
			}

			if (armyAction == WorldArmyAction.FORTIFY) {
				return false;
			}

			if (armyAction == WorldArmyAction.HEAL || armyAction == WorldArmyAction.HEAL_CONFIRM ||
			    armyAction == WorldArmyAction.HEAL_FORCED) {
				foreach (WorldUnitData unit in units) {
					if (unit.stats.hitPoints < unit.stats.MaxHitPoints) {
						return false;
					}
				}

				armyAction = WorldArmyAction.DEFAULT;
				return true;
			}

			if (armyAction == WorldArmyAction.SKIP && (WorldGlobal.turnMenager.eotFlag == WorldEndOfTurnFlag.Idle)) {
				// nie wykonać działania żeby move travell button nie świecił
				return false;
			}

			if (armyAction == WorldArmyAction.GOTO && (WorldGlobal.turnMenager.eotFlag == WorldEndOfTurnFlag.Idle)) {
				// nie wykonać działania żeby move travell button nie świecił
				return false;
			}

			if (!skipMovedThisTurn && movedThisTurn) {
				return false;
			}

			// Example: with 1500 points left, a neighbour with cost 0 and penalty 1000 (a tile of
			// cost one) passes, while one with penalty 2000 does not.
			if (CurrentMovementPoints >= 1000) {
				foreach (WorldTileData neighbour in tile.Neighbours8) {
					if (neighbour.graphNode.cost + neighbour.graphNode.penalty <= CurrentMovementPoints) {
						return true;
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Full per-turn points in whole units: the lowest among forced units if there are any,
	/// otherwise the lowest among all units. Example: units with 3 and 5 give 3. An empty army
	/// gives int.MaxValue.
	/// </summary>
	public int MovementPoints {
		get {
			int num = int.MaxValue;
			bool forceTaken = false;

			for (int i = 0; i < units.Count; i++) {
				if (!units [i].movement.forceThisUnit) {
					continue;
				}

				forceTaken = true;

				if (units [i].movement.points < num) {
					num = units [i].movement.points;
				}
			}

			if (!forceTaken) {
				for (int i = 0; i < units.Count; i++) {
					if (units [i].movement.points < num) {
						num = units [i].movement.points;
					}
				}
			}

			return num;
		}
	}

	/// <summary>
	/// Remaining points in thousandths: the lowest among the counted units. When this is the
	/// player's selected army in selection mode, only the selected units count, with forced ones
	/// taking precedence. If no unit counts, the result is int.MaxValue; the clamp keeps a negative
	/// minimum at 0.
	/// </summary>
	public int CurrentMovementPoints {
		get {
			int num = int.MaxValue;
			bool forceTaken = false;

			if (faction.isControledByPlayer && IsSelected && WorldGUI.armyInfo.SelectMode) {
				List<WorldUnitData> selUnits = WorldGUI.armyInfo.GetSelectedUnitsList ();

				for (int i = 0; i < units.Count; i++) {
					if (!units [i].movement.forceThisUnit || !selUnits.Contains (units [i])) {
						continue;
					}

					forceTaken = true;

					if (units [i].currentMovementPoints < num) {
						num = units [i].currentMovementPoints;
					}
				}

				if (!forceTaken) {
					for (int i = 0; i < units.Count; i++) {
						if (!selUnits.Contains (units [i])) {
							continue;
						}

						if (units [i].currentMovementPoints < num) {
							num = units [i].currentMovementPoints;
						}
					}
				}
			} else {
				for (int i = 0; i < units.Count; i++) {
					if (!units [i].movement.forceThisUnit) {
						continue;
					}

					forceTaken = true;

					if (units [i].currentMovementPoints < num) {
						num = units [i].currentMovementPoints;
					}
				}

				if (!forceTaken) {
					for (int i = 0; i < units.Count; i++) {
						if (units [i].currentMovementPoints < num) {
							num = units [i].currentMovementPoints;
						}
					}
				}
			}

			return Mathf.Clamp (num, 0, int.MaxValue);
		}
	}

	/// <summary>
	/// For each tile type, the highest tileBonuses value among forced units, or among all units
	/// when none is forced. The value is zero when no unit counts.
	/// </summary>
	public int[] TileCosts {
		get {
			int[] result = new int[Constants.tilesTypesCount];
			bool forceTaken = false;

			for (int i = 0; i < Constants.tilesTypesCount; i++) {
				result [i] = 0;

				foreach (WorldUnitData unit in units.Where((un) => un.movement.forceThisUnit)) {
					forceTaken = true;
					result [i] = Mathf.Max (result [i], unit.movement.tileBonuses [i]);
				}
			}

			if (!forceTaken) {
				for (int i = 0; i < Constants.tilesTypesCount; i++) {
					result [i] = 0;

					foreach (WorldUnitData unit in units) {
						result [i] = Mathf.Max (result [i], unit.movement.tileBonuses [i]);
					}
				}
			}

			return result;
		}
	}

	/// <summary>
	/// Highest roadMultiplier among the counted units; -100 when there are none.
	/// </summary>
	public float RoadsMultiplier {
		get {
			float max = -100f;
			bool forceTaken = false;

			foreach (WorldUnitData unit in units.Where(un => un.movement.forceThisUnit)) {
				forceTaken = true;
				max = Mathf.Max(max, unit.movement.roadMultiplier);
			}

			if (!forceTaken) {
				foreach (WorldUnitData unit in units) {
					max = Mathf.Max(max, unit.movement.roadMultiplier);
				}
			}

			return max;
		}
	}

	public bool[] IsTileWalkable {
		get {
			bool[] result = new bool[Constants.tilesTypesCount];
			bool forceTaken = false;

			for (int i = 0; i < Constants.tilesTypesCount; i++) {
				result [i] = true;

				foreach (WorldUnitData unit in units.Where((un) => un.movement.forceThisUnit)) {
					if (!unit.movement.isTileWalkable [i]) {
						forceTaken = true;
						result [i] = false;
						break;
					}
				}
			}

			if (!forceTaken) {
				for (int i = 0; i < Constants.tilesTypesCount; i++) {
					result [i] = true;

					foreach (WorldUnitData unit in units) {
						if (!unit.movement.isTileWalkable [i]) {
							result [i] = false;
							break;
						}
					}
				}
			}

			return result;
		}
	}

	/// <summary>
	/// True only when every counted unit has FLYER movement or HasFlying. An empty or null unit
	/// list gives false.
	/// </summary>
	public bool IsFlyer {
		get {
			bool forceTaken = false;

			if (units != null && units.Count > 0) {
				foreach (WorldUnitData unit in units.Where((un) => un.movement.forceThisUnit)) {
					forceTaken = true;
					if (unit.movement.type != UnitMovementType.FLYER && !unit.HasFlying) {
						return false;
					}
				}

				if (!forceTaken) {
					foreach (WorldUnitData unit in units) {
						if (unit.movement.type != UnitMovementType.FLYER && !unit.HasFlying) {
							return false;
						}
					}
				}

				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// An empty army plays the plain idle animation. A flying army over a non-land tile hovers.
	/// When busyUnits is as long as units and every unit shares the first unit's id, the world
	/// ability animation plays instead.
	/// </summary>
	public UnitAnimationType IdleType {
		get {
			if (units == null || (units != null && units.Count == 0)) {
				return UnitAnimationType.IDLE;
			}

			int firstID = units [0].id;

			if (IsFlyer && !Tile.IsLand) {
				return UnitAnimationType.IDLE_FLY;
			}

			if (units.Count == busyUnits.Count && units.TrueForAll ((u) => u.id == firstID)) {
				return UnitAnimationType.ABILITY_WORLD;
			}

			return UnitAnimationType.IDLE;
		}
	}

	public UnitAnimationType IdleType2 {
		get {
			if (IsFlyer && !Tile.IsLand) {
				return UnitAnimationType.IDLE_FLY;
			}

			return UnitAnimationType.IDLE;
		}
	}

	/// <summary>
	/// True when every counted unit is invisible, so one visible unit reveals the army. An empty
	/// army counts as invisible.
	/// </summary>
	public bool IsInvisible {
		get {
			bool result = true;
			bool forceTaken = false;

			for (int i = 0; i < units.Count; i++) {
				if (!units [i].movement.forceThisUnit) {
					continue;
				}

				forceTaken = true;

				if (!units [i].isInvisible) {
					result = false;
					break;
				}
			}

			if (!forceTaken) {
				for (int i = 0; i < units.Count; i++) {
					if (!units [i].isInvisible) {
						result = false;
						break;
					}
				}
			}

			return result;
		}
	}

	/// <summary>
	/// Same rule as IsInvisible, applied to each unit's CanBeInvisible.
	/// </summary>
	public bool CanBeInvisible {
		get {
			bool result = true;
			bool forceTaken = false;

			for (int i = 0; i < units.Count; i++) {
				if (!units [i].movement.forceThisUnit) {
					continue;
				}

				forceTaken = true;

				if (!units [i].CanBeInvisible) {
					result = false;
					break;
				}
			}

			if (!forceTaken) {
				for (int i = 0; i < units.Count; i++) {
					if (!units [i].CanBeInvisible) {
						result = false;
						break;
					}
				}
			}

			return result;
		}
	}

	public bool IsCurrentPlayer {
		get {
			return faction == WorldGlobal.currentPlayerFaction;
		}
	}

	public bool IsSelected {
		get {
			return this == WorldGlobal.selectedArmy;
		}
	}

	public int MeleeCount {
		get {
			return units.Count((u) => u.HasMelee);
		}
	}

	public int RangedCount {
		get {
			return units.Count((u) => u.HasRanged);
		}
	}

	/// <summary>
	/// The tile's display position with its height replaced by displayHeight, plus the animation
	/// offset.
	/// </summary>
	public Vector3 DisplayPosition {
		get {
			Vector3 result = tile.DisplayPosition;
			result.y = displayHeight;
			return result + displayPositionOffset;
		}
	}

	public Vector3 Position {
		get {
			return position;
		}
		// Wraps a coordinate that leaves the plane by more than 0.1 to the opposite edge, then
		// rebinds Tile. Example: on a plane 40 wide, x = -1 becomes 39 and x = 39.2 becomes 0.
		set {
			position = value;

			if (position.x < 0 - 0.1f) {
				position.x = plane.width - 1;	
			}

			if (position.x > plane.width - 1 + 0.1f) {
				position.x = 0;
			}

			if (position.z < 0 - 0.1f) {
				position.z = plane.height - 1;
			}

			if (position.z > plane.height - 1 + 0.1f) {
				position.z = 0;
			}

			Tile = plane.GetTileAtPosition (Position);
		}
	}

	public WorldTileData Tile {
		get {
			return tile;
		}
		// Releases the old tile if this army held it: the feature's army flag object is destroyed
		// and the tile is informed. Sight then moves from the old tile to the new one. On the same
		// tile, or at first placement when there is no old tile, only the add pass runs. The new
		// tile is claimed only when no other army holds it.
		set {
			if ((tile != null) && (tile.army == this)) {
				if ((tile.worldFeature != null) && (tile.worldFeature.armyFlag != null)) {
					Object.Destroy (tile.worldFeature.armyFlag);
				}

				tile.Inform (false, false);
			}

			WorldTileData lastTile = tile == null ? value : tile;
			tile = value;

			if (!tile.IsFake) {
				bool b = (tile == lastTile);
				UpdateVisibleTiles (tile, lastTile, false, b, -1);
			}

			if (tile.army == null) {
				tile.army = this;
				tile.Inform (true, false);
			}
		}
	}

	/// <summary>
	/// Reads the plane through the current tile but writes the separate plane field, which
	/// Position, the path lookups and the graph swap use.
	/// </summary>
	public WorldPlaneData Plane {
		get {
			return tile.plane;
		}
		set {
			plane = value;
		}
	}

	/// <summary>
	/// Largest view distance among the counted units, times viewBonus. The setter changes that
	/// multiplier, not the distance itself.
	/// </summary>
	public int ViewDistance {
		get {
			int num = int.MinValue;
			bool forceTaken = false;
			
			foreach (WorldUnitData unit in units.Where ((un) => un.movement.forceThisUnit)) {
				forceTaken = true;
				if (unit.ViewDistance > num) {
					num = unit.ViewDistance;
				}
			}
			
			if (!forceTaken) {
				foreach (WorldUnitData unit in units) {
					if (unit.ViewDistance > num) {
						num = unit.ViewDistance;
					}
				}
			}

			return num * viewBonus;
		}
		set {
			viewBonus = value;
		}
	}

	public WorldTileData Target {
		get {
			return target;
		}
		// For the current player, this moves the destination flag: the old flag is removed, a new
		// one is placed on the new target, its projector layers are chosen by whether the army's
		// tile is land, and it is shown only while this army is selected. Other factions just
		// store the target.
		set {
			if (IsCurrentPlayer && target != null) {
				WorldGlobal.mapCreator.RemoveDetail (destFlag, target);
			}

			target = value;

			if (IsCurrentPlayer && target != null) {
				destFlag = WorldGlobal.mapCreator.SetDetail (Singleton<WorldArmyManager>.Me.destFlags [0], target, true, true);
				destFlag.transform.FindChild ("projector").GetComponent<Projector> ().ignoreLayers = Tile.IsLand ? WorldGlobal.mapControl.pathMarkerLand : WorldGlobal.mapControl.pathMarkerWater;

				if (IsSelected) {
					destFlag.gameObject.SetActive (true);
				} else {
					destFlag.gameObject.SetActive (false);
				}
			}
		}
	}

	public WorldSorcererLord Sorcerer {
		get {
			if (faction.IsSorcerer) {
				return faction as WorldSorcererLord;
			}

			return null;
		}
	}

	/// <summary>
	/// False once the army has been dropped from faction.armies or has lost its faction, as Clear
	/// does.
	/// </summary>
	public bool IsStillInFaction {
		get {
			if (faction == null || faction.armies == null) {
				return false;
			}

			return faction.armies.Contains (this);
		}
	}

	/// <summary>
	/// Needs both the flag and at least one unit with the Raiding ability. An empty or null unit
	/// list gives false.
	/// </summary>
	public bool RaidingEnabled {
		get {
			if ((units != null && units.Count == 0) || units == null) {
				return false;
			}

			return raidingEnabled && (units.Count ((u) => (u.stats.HasAbility (SpecialAbility.Raiding))) > 0);
		}
		set {
			raidingEnabled = value;
		}
	}

	/// <summary>
	/// Drops every reference, including both unit lists, so most members of this instance throw
	/// afterwards; the army is not usable after this call.
	/// </summary>
	public void Clear ()
	{
		AIStats = null;
		lastPathEndTile = null;
		lastPathEndTileLight = null;
		lastTilePath = null;
		lastTilePath2 = null;
		target = null;
		faction = null;
		tile = null;
		armyGO = null;

		busyUnits.Clear ();
		busyUnits = null;
		clampedTilePath = null;
		currentTilePath = null;
		currentTilePathWithCosts = null;
		destFlag = null;
		leader = null;
		plane = null;
		units.Clear ();
		units = null;
	}

	public void UpdateArmy ()
	{
		UpdateArmySpawn ();
	}

	/// <summary>
	/// Coroutine run for each move order. It returns at once while the army is already moving, or
	/// during an attack unless infinityPoints is set. Selection mode splits the selected units off,
	/// an empty budget only records the target, and busy units trigger a dialog. After the gateway
	/// handling and PrepareMove, it finds a path, charges points and animates when needed, merges
	/// into an adjacent own army on the target and ends through EndMove.
	/// </summary>
	public IEnumerator Move (WorldTileData tile, bool infinityPoints = false)
	{
		if (isMoving || (WorldCombatManager.attackingSomeone && !infinityPoints)) {
			yield break;
		}

		// With units picked in the army panel, only those units move. A neighbouring destination
		// takes them by a direct split. Farther away, the split army is placed on the path's
		// second tile and continues with its own Move, while this army stays put.
		if (IsCurrentPlayer && IsSelected && WorldGUI.armyInfo.SelectMode) {
			bool busyMove = false;

			if (busyUnits.Intersect (WorldGUI.armyInfo.GetSelectedUnitsList ()).Count () > 0) {
				yield return WorldGUI.me.StartCoroutine (SimpleWindowsSpawner.SpawnSimpleWindow (SimpleWindowType.YESNO, Vector2.one / 2f, "wbu_Move?", null, "wbu_Move", "wbu_Cancel"));
				busyMove = SimpleWindowsSpawner.lastAction == SimpleWindowAction.YES;
			} else {
				busyMove = true;
			}

			if (busyMove) {
				if (Tile.IsNeighbour (tile)) {
					Singleton<WorldArmyManager>.Me.SplitArmy (this, tile, WorldGUI.armyInfo.GetSelectedUnitsList ());
				} else {
					yield return WorldGlobal.me.StartCoroutine (FindPath (tile, false));
					// FindPath leaves currentTilePath null when no step was found, so the message
					// about lacking points for a split is shown instead.
					if (currentTilePath != null && currentTilePath.Count > 1) {
						WorldArmyData newArmy = Singleton<WorldArmyManager>.Me.SplitArmy (this, currentTilePath [1], WorldGUI.armyInfo.GetSelectedUnitsList ());

						if (newArmy != null) {
							yield return Singleton<WorldArmyManager>.Me.StartCoroutine (newArmy.Move (tile, false));
						}
					} else {
						WorldGUI.main.worldMainHUDText.Add (Localization.Localize ("fi_NotEnoughMPSplit"), Color.white, 2f, WorldGlobal.currentPlayerFaction.factionColor);
					}
				}
			}

			yield break;
		}

		// Out of points: the target is stored (which places the flag for the current player) and
		// the move waits for a later turn.
		if (!infinityPoints && CurrentMovementPoints <= 0) {
			Target = tile;
			yield break;
		}

		if (busyUnits.Count > 0 && faction.isControledByPlayer) {
			// All units are busy. YES clears their tasks, respawns the model and clears the tile's
			// work target before the move goes on; any other answer cancels.
			if (busyUnits.Count == units.Count) {
				yield return WorldGUI.me.StartCoroutine (SimpleWindowsSpawner.SpawnSimpleWindow (SimpleWindowType.YESNO, Vector2.one / 2f, "wbu_Move?", null, "wbu_Move", "wbu_Cancel"));
				if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.YES) {
					busyUnits.Clear ();
					if ((bool)armyGO) {
						Singleton<WorldArmyManager>.Me.RespawnArmy (this);
					}
					if (Tile.workFollowTarget != null) {
						Tile.workFollowTarget.Clear ();
					}
				} else {
					yield break;
				}
			} else {
				// Some units are busy. The first choice sends only the idle units off as a new
				// army through the path's second tile. The second choice clears the tasks and
				// moves the whole army. Anything else cancels.
				yield return WorldGUI.me.StartCoroutine (SimpleWindowsSpawner.SpawnSimpleWindow (SimpleWindowType.YES_NO_CANCEL, Vector2.one / 2f, "wbu_MoveSplit?", null, "wbu_Split", "wbu_Move", "wbu_Cancel"));
				if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.YES) {
					yield return WorldGlobal.me.StartCoroutine (FindPath (tile, false));
					List<WorldUnitData> splitUnits = new List<WorldUnitData> (units);
					splitUnits = splitUnits.Except (busyUnits).ToList<WorldUnitData> ();

					if (currentTilePath != null && currentTilePath.Count > 1) {
						WorldArmyData newArmy = Singleton<WorldArmyManager>.Me.SplitArmy (this, currentTilePath [1], splitUnits);

						if (newArmy != null) {
							yield return Singleton<WorldArmyManager>.Me.StartCoroutine (newArmy.Move (tile, false));
						}
					}

					yield break;
				} else if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO) {
					busyUnits.Clear ();
					if ((bool)armyGO) {
						Singleton<WorldArmyManager>.Me.RespawnArmy (this);
					}
					if (Tile.workFollowTarget != null) {
						Tile.workFollowTarget.Clear ();
					}
				} else {
					yield break;
				}
			}
		}

		// For a tile on another plane, the army heads to the next gateway on the cross-plane path
		// and uses it on arrival through interactOnTarget; an order that goes on to that gateway
		// (the turns after) keeps its use.
		bool viaGateway = tile.plane != plane;
		bool goesOn = interactOnTarget && tile == Target;
		if (viaGateway) {
			bool goHoleTaken;
			List<WorldTileData> gateways = WorldUniverse.FindCrossPlanePath (this.tile, tile, this, out goHoleTaken);

			if (gateways != null && gateways.Count > 1) {
				// The entry at index 1 of the cross-plane path becomes the move's destination.
				// Without it, the order is dropped.
				tile = gateways [1];
			} else {
				yield break;
			}
		}

		// PrepareMove resets armyAction to DEFAULT and interactOnTarget to false, so GOTO and the
		// gateway's use are set after it.
		PrepareMove ();
		interactOnTarget = viaGateway || goesOn;
		// This must be set before the path search, which reads it when cutting the path.
		infinityMovement = infinityPoints;
		armyAction = WorldArmyAction.GOTO;
		Target = tile;

		if (goesOn && tile == this.tile) {
			// Already on the gateway that it waits to use: no path, it goes through as it ends.
		} else if (faction.isControledByPlayer) {
			yield return WorldGlobal.me.StartCoroutine (FindPath (tile, false));

		} else {
			yield return WorldGlobal.me.StartCoroutine (FindPathSimple (tile));
		}
		// Only a path with at least one step charges points and counts as this turn's move.
		if ((currentTilePath != null) && (currentTilePath.Count > 1)) {
			// AIMoveShortcut returns false after it has already placed an unseen AI army at the
			// path's end and charged the points, so the charge and the animation here are skipped.
			if (AIMoveShortcut ()) {
				SetMovePoints ();
				yield return WorldGlobal.me.StartCoroutine (UpdateMove ());
			}

			movedThisTurn = true;
			skipMovedThisTurn = false;
		}

		if (IsCurrentPlayer) {
			// A merge happens only when the move stopped beside an own-faction army standing on
			// the requested tile; the path searches stop next to occupied targets.
			if ((tile.army != null) && (tile.army.faction == faction) && Tile.IsNeighbour (tile)) {
				Singleton<WorldArmyManager>.Me.MergeArmy (tile.army, this);
			}
		}

		EndMove ();
		yield break;
	}

	/// <summary>
	/// Resets per-move state: clears the old paths, marks the army as moving, drops any pending
	/// interaction and order, and lets the selection projector and the action buttons reflect the
	/// move.
	/// </summary>
	void PrepareMove ()
	{
		currentDirectionPath = null;
		currentTilePath = null;
		isMoving = true;
		interactOnTarget = false;

		if ((bool)armyGO) {
			armyGO.selectionProjector.StartMove ();
		}

		armyAction = WorldArmyAction.DEFAULT;

		if (IsSelected) {
			WorldGUI.armyInfo.UnmarkActionButtons ();
		}
	}

	/// <summary>
	/// Finishes a move. It clears the moving and infinite-movement flags, sets the projector layers
	/// for land or water, refreshes invisibility and the army panel, triggers the target feature
	/// when asked, and clears the order once the target is reached or when no target is set.
	/// </summary>
	void EndMove ()
	{
		isMoving = false;
		infinityMovement = false;

		if ((bool)armyGO) {
			armyGO.selectionProjector.EndMove ();
			armyGO.selectionProjector.projector.ignoreLayers = 1;
			armyGO.selectionProjector.projector.ignoreLayers = Tile.IsLand ? WorldGlobal.mapControl.pathMarkerLand : WorldGlobal.mapControl.pathMarkerWater;
		}

		Singleton<WorldArmyManager>.Me.RefreshArmiesInvisibility ();

		if (IsSelected) {
			WorldGUI.armyInfo.RefreshCurrentArmy ();
			WorldGUI.armyInfo.EnableActionButtons ();
		}

		bool waits = false;
		if (interactOnTarget && (tile == Target) && (tile.worldFeature != null)) {
			WorldGlobal.me.StartCoroutine (tile.worldFeature.InteractWith (this));
			// Reached without the points to go through (an order's last step at a turn's end), the
			// order stays: the next turn's end uses the gateway.
			waits = tile.worldFeature.lastAction == FeatureLastAction.NotEnoughMP;
		}

		// If the army stopped short of Target, the GOTO order and the target stay, so the move can
		// resume later.
		if (!waits && ((tile == Target) || (Target == null))) {
			if (tile == Target) {
				Target = null;
			}

			armyAction = WorldArmyAction.DEFAULT;
		}
	}

	/// <summary>
	/// Decides whether the move is animated. With no clamped path, it returns true and does nothing
	/// else. For an AI army whose clamped path has no tile both visible to and shown for the
	/// current player, the army jumps straight to the end, the points are charged and false is
	/// returned. Otherwise height colliders are built along the path and true is returned.
	/// </summary>
	bool AIMoveShortcut ()
	{
		bool prepareColliders = false;
		bool visibleOnPath = false;

		if (clampedTilePath == null) {
			return true;
		}

		if (!IsCurrentPlayer) {
			for (int i = 0; i < clampedTilePath.Count; i++) {
				if (clampedTilePath [i].IsVisibleByCurrentPlayer && clampedTilePath [i].IsShown) {
					visibleOnPath = true;
					break;
				}
			}

			if (!visibleOnPath) {
				WorldTileData endTile = clampedTilePath [clampedTilePath.Count - 1];
				SetMovePoints ();
				Position = endTile.Position;
				UpdateArmyHeight (false);
			} else {
				prepareColliders = true;
			}
		} else {
			visibleOnPath = true;
			prepareColliders = true;
		}

		if (prepareColliders && (clampedTilePath != null)) {
			WorldGlobal.mapControl.CreateCollidersForHeightTests (clampedTilePath, false);
		}

		return visibleOnPath;
	}

	/// <summary>
	/// Charges firstPartCost, the cost of this turn's part of the path, to the counted units.
	/// </summary>
	void SetMovePoints ()
	{
		if (clampedTilePath != null) {
			SubstractCurrentMovementPoints ((int)firstPartCost);
		}
	}

	/// <summary>
	/// Animates along currentDirectionPath, one step per frame. Once the offset is close to the
	/// current waypoint, it is added to Position (which updates Tile and sight), reset to zero, and
	/// the next waypoint begins. Rotation follows the offset, and height is sampled again every
	/// frame.
	/// </summary>
	IEnumerator UpdateMove ()
	{
		if ((currentDirectionPath != null) && (currentDirectionPath.Count > 0)) {
			animateMoving = true;
			int currentWaypoint = 0;
			int lastWaypoint = currentDirectionPath.Count;

			while (true) {
				if (currentDirectionPath [currentWaypoint].sqrMagnitude - displayPositionOffset.sqrMagnitude < 0.01f) {
					Position += displayPositionOffset;
					displayPositionOffset = Vector3.zero;
					currentWaypoint++;

					if (currentWaypoint == lastWaypoint) {
						break;
					}
				}

				// The lerp fraction is speed over distance times deltaTime, so the offset advances
				// about movementSpeed units per second. Example: speed 3, distance 1 and deltaTime
				// 0.02 give t = 0.06, a move of 0.06 units.
				displayPositionOffset = Vector3.Lerp (displayPositionOffset, currentDirectionPath [currentWaypoint], 
					movementSpeed / Vector3.Distance (displayPositionOffset, currentDirectionPath [currentWaypoint]) * Time.deltaTime);
				displayRotation = Quaternion.LookRotation (displayPositionOffset);
				UpdateArmyHeight (true);
				yield return null;
			}

			animateMoving = false;
		}
	}

	/// <summary>
	/// Player route search. It rebuilds the graph for this army, picks an end tile, then searches
	/// leg by leg. The first leg's budget is the remaining points; each later leg gets a full
	/// turn's points times 1000, and each leg ends where FindPathFromTo cut it. Legs are merged
	/// into currentTilePath, and the first leg's length and cost become clampedTilePath and
	/// firstPartCost. An error stops the loop, and a result without steps leaves currentTilePath
	/// null.
	/// </summary>
	public IEnumerator FindPath (WorldTileData target, bool setTarget)
	{
		UpdateGraphForMe ();
		WorldTileData moveEndTile = target;
		bool armyOnTarget = (target.army != null);
		bool enemyCityOnTarget = (target.worldFeature != null) && target.worldFeature.IsCity && (target.worldFeature.CapturedBy != faction);
		currentTilePath = new List<WorldTileData> ();
		currentTilePath.Add (tile);

		if (armyOnTarget || enemyCityOnTarget) {//判断目标块是否有军队，或者是敌军城市
			// The army is already adjacent to an occupied target or enemy city, so the path stays
			// the start tile alone and Move takes no step.
			if (Tile.IsNeighbour (target)) {
				yield break;
			}

			List<WorldTileData> possibleMoveEnds = new List<WorldTileData> ();
			possibleMoveEnds.AddRange (target.Neighbours8.Where (delegate(WorldTileData t) {
				return ((t.army == null) && (t.worldFeature != null) && t.worldFeature.IsCity 
					&& t.worldFeature.CapturedBy == faction) || ((t.army == null) && (t.worldFeature == null));
			}));

			// When more than one free neighbour (empty, or a city this faction holds) exists, the
			// one nearest the army becomes the end.
			if (possibleMoveEnds.Count > 1) {
				moveEndTile = possibleMoveEnds.OrderBy ((t) => WorldTileData.Distance (Tile, t)).ToList () [0];
			}
		}

		lastPathEndTile = tile;
		bool firstPart = true;
		int firstPartLength = 0;

		// Example, ignoring node costs: with 1200 points left and 3 points per turn over cost-one
		// tiles, the first leg stops one tile out, and each later leg covers up to three tiles
		// until the destination is reached.
		do {
			yield return WorldGlobal.me.StartCoroutine (FindPathFromTo (lastPathEndTile, moveEndTile, 
				firstPart ? CurrentMovementPoints : MovementPoints * 1000));

			if (lastPathError) {
				// A failed first leg still keeps the start tile as the clamped part.
				if (firstPart) {
					firstPartLength = 1;
					firstPart = false;
				}

				break;
			}

			ABPathUtils.MergeTilePaths(currentTilePath, lastTilePath);

			if (firstPart) {
				firstPartLength = currentTilePath.Count;
				firstPartCost = lastPathCost;
				firstPart = false;
			}
		} while (lastPathEndTile != moveEndTile);
			
		if (currentTilePath.Count > 1) {
			if (setTarget) {
				Target = moveEndTile;
			}

			// clampedTilePath is only this turn's part; the rest of currentTilePath remains for
			// the display and for later turns.
			clampedTilePath = currentTilePath.GetRange (0, firstPartLength);
			currentDirectionPath = ABPathUtils.GetDirectionPath (clampedTilePath);

		} else {
			currentTilePath = null;
		}

		yield break;
	}

	/// <summary>
	/// AI route search. It makes one A* call on a graph where every other army blocks, cuts the
	/// path at the remaining budget, and backs the cut off past any tile holding an army. The end
	/// tile is chosen as in FindPath, but only cities listed in faction.cities count as free.
	/// </summary>
	public IEnumerator FindPathSimple (WorldTileData target)
	{
		UpdateGraphForMe (true);
		WorldTileData moveEndTile = target;

		if ((target.army != null) || ((target.worldFeature != null) && target.worldFeature.IsCity && (target.worldFeature.CapturedBy != faction))) {
			if (Tile.IsNeighbour (target)) {
				currentTilePath = new List<WorldTileData> ();
				currentTilePath.Add (tile);
				yield break;
			}

			List<WorldTileData> possibleMoveEnds = new List<WorldTileData> ();
			possibleMoveEnds.AddRange (target.Neighbours8.Where (delegate(WorldTileData t) {
				return ((t.army == null) && (t.worldFeature != null) && t.worldFeature.IsCity && faction.cities.Contains(t.worldFeature as WFCity))  || ((t.army == null) && (t.worldFeature == null));
			}));

			if (possibleMoveEnds.Count > 1) {
				moveEndTile = possibleMoveEnds.OrderBy ((t) => WorldTileData.Distance (Tile, t)).ToList () [0];
			}
		}

		pathDone = false;
		ABPath p = new ABPath (Tile.Position, moveEndTile.Position, OnPathComplete);
		AstarPath.StartPath (p);
		// The completion callback sets pathDone; the search is polled once per frame.
		while (!pathDone) {
			yield return null;
		}
			
		if (!p.error && p.path.Count > 0) {
			int lastWaypoint = 0;
			int cmp = CurrentMovementPoints;
				
			if (infinityMovement) {
				lastWaypoint = p.path.Count - 1;
			} else {
				// Scans back from the end for the farthest waypoint whose cost, minus the start
				// tile's penalty, fits the budget.
				for (int i = p.path.Count - 1; i >= 1; i--) {
					if (p.path [i].g - Tile.graphNode.penalty <= cmp) {
						lastWaypoint = i;
						break;
					}
				}

				// With at least 1000 points and no move yet this turn, one step is granted even
				// when it costs more than is left.
				if ((lastWaypoint == 0) && (cmp >= 1000) && (p.path.Count > 1) && !movedThisTurn) {
					lastWaypoint = 1;
				}
			}

			if (lastWaypoint > 0) {
				// Steps back while the cut-off tile holds an army. If every candidate is occupied,
				// lastWaypoint reaches 0 and no path is kept.
				do {
					WorldTileData t = plane.GetTileAtPosition (p.path [lastWaypoint].position);

					if (t.army != null) {
						lastWaypoint--;
					} else {
						currentTilePath = ABPathUtils.GetTilePath (p, Tile.plane, lastWaypoint + 1);
						break;
					}
				} while (lastWaypoint > 0);
			}

			if ((currentTilePath != null) && currentTilePath.Count > 0 && (lastWaypoint > 0)) {
				clampedTilePath = currentTilePath.GetRange (0, lastWaypoint + 1);
				currentDirectionPath = ABPathUtils.GetDirectionPath (clampedTilePath);
				// The cost is read from the end node's g, which still holds this search's value.
				firstPartCost = clampedTilePath [clampedTilePath.Count - 1].graphNode.g - Tile.graphNode.penalty;
			}
		}
	}

	/// <summary>
	/// Builds the highlighted route shown before a move, without moving the army or rebuilding the
	/// graph. Each leg from FindPathFromTo2 is one turn, and its end tile is stored with a turn
	/// number. An occupied or enemy-city target is approached through the nearest free neighbour. A
	/// target equal to or beside the army gives an empty list.
	/// </summary>
	public IEnumerator FindPathLight (WorldTileData target)
	{
		if (isMoving) {
			yield break;
		}

		WorldTileData moveEndTile = target;
		bool armyOnTarget = (target.army != null);
		bool enemyCityOnTarget = (target.worldFeature != null) && target.worldFeature.IsCity && (target.worldFeature.CapturedBy != faction);
		List<WorldTileData> possibleMoveEnds = new List<WorldTileData> ();

		if (Tile == target) {
			currentTilePathWithCosts = new List<PathHighlightObject> ();
			yield break;
		}

		if (armyOnTarget || enemyCityOnTarget) {
			if (Tile.IsNeighbour (target)) {
				currentTilePathWithCosts = new List<PathHighlightObject> ();
				yield break;
			}

			possibleMoveEnds.AddRange (target.Neighbours8.Where (delegate(WorldTileData t) {
				return ((t.army == null) && (t.worldFeature != null) && t.worldFeature.IsCity && (t.worldFeature.CapturedBy == faction)) || ((t.army == null) && (t.worldFeature == null));
			}));

			if (possibleMoveEnds.Count > 1) {
				moveEndTile = possibleMoveEnds.OrderBy ((t) => WorldTileData.Distance (Tile, t)).ToList () [0];
			}
		}

		List<PathHighlightObject> pathHighlights = new List<PathHighlightObject> ();
		List<WorldTileData> tilePath = new List<WorldTileData> ();
		tilePath.Add (tile);
		lastPathEndTileLight = tile;
		bool firstPart = true;
		int moveStep = 1;

		// With 1000 points or fewer left, this turn is treated as spent: the start tile is marked
		// as turn 1, and the first leg counts as turn 2 with a full turn's budget.
		if (CurrentMovementPoints <= 1000) {
			firstPart = false;
			moveStep = 2;
			pathHighlights.Add (new PathHighlightObject (tile, 1, true));
		}

		do {
			
			yield return WorldGlobal.me.StartCoroutine (FindPathFromTo2 (lastPathEndTileLight, moveEndTile, 
				firstPart ? CurrentMovementPoints : MovementPoints * 1000));
			if (lastPathError2) {
				break;
			}

			ABPathUtils.MergeTilePaths(tilePath, lastTilePath2);
			pathHighlights.Add(new PathHighlightObject(lastPathEndTileLight, moveStep++, true));

			if (lastPathEndTileLight == moveEndTile) {
				break;
			}

			firstPart = false;
		} while (true);

		currentTilePathWithCosts = new List<PathHighlightObject> ();
		// firstInFirstPart stays true up to and including the first leg end, and only when points
		// remain, so that stretch is drawn as reachable this turn.
		bool firstInFirstPart = CurrentMovementPoints > 0;

		foreach (WorldTileData t in tilePath) {
			int cost = -1;
			bool found = false;

			// Leg ends carry their turn number; every other tile gets -1.
			if (pathHighlights.Count (o => o.targetTile == t) > 0) {
				cost = pathHighlights.Find (o => o.targetTile == t).turnCount;
				found = true;
			}

			currentTilePathWithCosts.Add (new PathHighlightObject (t, cost, firstInFirstPart));

			if (found) {
				firstInFirstPart = false;
			}
		}
	}

	/// <summary>
	/// Runs A* from start to end and cuts the result at budget cmp (in thousandths), storing the
	/// cut end in lastPathEndTile, its tiles in lastTilePath and its cost in lastPathCost. If the
	/// cut end holds an army, that node is made unwalkable for the moment and the search repeats,
	/// so the leg stops before it. Nodes blocked this way are made walkable again at the end. A
	/// result with no usable step sets lastPathError.
	/// </summary>
	IEnumerator FindPathFromTo (WorldTileData start, WorldTileData end, int cmp)
	{
		bool clearPath = true;
		lastPathError = false;
		List<Node> walkableAgain = new List<Node> ();

		do {
			clearPath = true;
			pathDone = false;
			
			ABPath p = new ABPath (start.Position, end.Position, OnPathComplete);
			AstarPath.StartPath (p);

			while (!pathDone) {
				yield return null;
			}

			if (!p.error && p.path.Count > 0) {
				int lastWaypoint = 0;

				if (infinityMovement) {
					lastWaypoint = p.path.Count - 1;
				} else {
					for (int i = p.path.Count - 1; i >= 1; i--) {
						if (p.path [i].g - start.graphNode.penalty <= cmp) {
							lastWaypoint = i;
							break;
						}
					}

					if ((lastWaypoint == 0) && (cmp >= 1000) && (p.path.Count > 1) && !movedThisTurn) {
						lastWaypoint = 1;
					}
				}

				if (lastWaypoint > 0) {
					WorldTileData t = plane.GetTileAtPosition (p.path [lastWaypoint].position);
					bool w = t.graphNode.walkable;

					if (t.army != null) {
						t.graphNode.walkable = false;
						t.graphNode.area = 0;
						clearPath = false;

						if (w) {
							walkableAgain.Add (t.graphNode);
						}

						// Waits a frame before searching again with the node blocked.
						yield return null;
					} else {
						// g includes the start node's penalty, so that penalty is subtracted to
						// get the leg's own cost.
						lastPathCost = p.path [lastWaypoint].g - start.graphNode.penalty;
						lastPathEndTile = t;
						lastTilePath = ABPathUtils.GetTilePath (p, start.plane, lastWaypoint + 1);
					}
				} else {
					lastPathError = true;
				}
			} else {
				lastPathError = true;
			}
		} while (!clearPath);

		foreach (Node n in walkableAgain) {
			n.walkable = true;
			n.area = 0;
		}
	}

	/// <summary>
	/// The same search as FindPathFromTo, used for the path display. It writes the second set of
	/// fields, does not read infinityMovement, and reports an error at once while the army is
	/// moving.
	/// </summary>
	IEnumerator FindPathFromTo2 (WorldTileData start, WorldTileData end, int cmp)
	{
		if (isMoving) {
			lastPathError2 = true;
			yield break;
		}

		bool clearPath = true;
		lastPathError2 = false;
		List<Node> walkableAgain = new List<Node> ();

		do {
			clearPath = true;
			pathDone2 = false;
			
			ABPath p = new ABPath (start.Position, end.Position, OnPathComplete2);
			AstarPath.StartPath (p);

			while (!pathDone2) {
				yield return null;
			}

			if (!p.error && p.path.Count > 0) {
				int lastWaypoint = 0;
				
				for (int i = p.path.Count - 1; i >= 1; i--) {
					if (p.path [i].g - start.graphNode.penalty <= cmp) {
						lastWaypoint = i;
						break;
					}
				}

				if ((lastWaypoint == 0) && (cmp >= 1000) && (p.path.Count > 1) && !movedThisTurn) {
					lastWaypoint = 1;
				}

				if (lastWaypoint > 0) {
					WorldTileData t = plane.GetTileAtPosition (p.path [lastWaypoint].position);
					bool w = t.graphNode.walkable;

					if (t.army != null) {
						t.graphNode.walkable = false;
						t.graphNode.area = 0;
						clearPath = false;

						if (w) {
							walkableAgain.Add (t.graphNode);
						}

						yield return null;
					} else {
						lastPathCost2 = p.path [lastWaypoint].g - start.graphNode.penalty;
						lastPathEndTileLight = t;
						lastTilePath2 = ABPathUtils.GetTilePath (p, start.plane, lastWaypoint + 1);
					}
				} else {
					lastPathError2 = true;
				}
			} else {
				lastPathError2 = true;
			}
		} while (!clearPath);

		foreach (Node n in walkableAgain) {
			n.walkable = true;
			n.area = 0;
		}
	}

	/// <summary>
	/// Completion callback for FindPathFromTo and FindPathSimple.
	/// </summary>
	void OnPathComplete (Path p)
	{
		pathDone = true;
	}

	/// <summary>
	/// Completion callback for FindPathFromTo2.
	/// </summary>
	void OnPathComplete2 (Path p)
	{
		pathDone2 = true;
	}

	/// <summary>
	/// Rewrites walkability and penalties for every node of a plane before a search for this army.
	/// Blocked are: other factions' armies (or every other army with avoidAllArmies), cities not
	/// captured by this faction, and volcanoes for non-flyers. Otherwise a node's penalty is 1000
	/// for flyers, 500 on roads, 0 on enchanted roads, or 1000 times the tile type's modified cost.
	/// Types the army cannot walk are blocked. In selection mode only the selected units decide.
	/// </summary>
	public void UpdateGraphForMe (WorldPlaneData planeToUpdate, bool avoidAllArmies = false)
	{
		List<WorldUnitData> selUnits = null;

		if (IsSelected && IsCurrentPlayer && WorldGUI.armyInfo.SelectMode) {
			selUnits = WorldGUI.armyInfo.GetSelectedUnitsList ();
		}

		bool bonusGreen = false;

		if (faction != null && faction.IsSorcerer) {
			// flags[11] above zero sets grass and shore to 500 for walkers and 1000 for flyers.
			bonusGreen = (faction as WorldSorcererLord).flags [11] > 0;
		}

		bool[] getter = D20Utils.GetArmyTileWalkability (selUnits != null ? selUnits : units, planeToUpdate.type, out flying);
		int[] modifiedTileCosts = D20Utils.GetModifiedTileCostsForArmy (selUnits != null ? selUnits : units);
		WorldTileData current;
		WorldTileData[,] tiles = planeToUpdate.tiles;
		int x;
		int width = tiles.GetLength (0);
		int y;
		int height = tiles.GetLength (1);

		for (x = 0; x < width; x++) {
			for (y = 0; y < height; y++) {
				current = tiles [x, y];
				if (current.army != null) {
				
					// Own-faction armies stay passable so routes can run through them; the path
					// cutters then avoid stopping on them.
					if ((avoidAllArmies && (current.army != this)) || (current.army.faction != faction)) {
						current.graphNode.walkable = false;
						current.graphNode.area = 0;
						continue;
					}
				}
				if ((current.worldFeature != null) && current.worldFeature.IsCity && (current.worldFeature.CapturedBy != faction)) {
					current.graphNode.walkable = false;
					current.graphNode.area = 0;
				} else if ((current.worldFeature != null) && (current.worldFeature.GetType () == typeof(WFVolcano)) 
					&& !flying) {
					current.graphNode.walkable = false;
					current.graphNode.area = 0;
				} else {
					current.graphNode.walkable = true;
					current.graphNode.area = 0;
				
					if (bonusGreen) {
						if (current.Type == WorldTileType.GRASS || current.Type == WorldTileType.SHORE) {
						
							if (flying) {
								current.graphNode.penalty = 1000;
							} else {
								current.graphNode.walkable = true;
								current.graphNode.penalty = 500;
							}
							continue;
						}
					}
				
					if (flying) {
						current.graphNode.penalty = 1000;
					} else if (getter [(int)current.Type]) {
						if (current.IsRoad) {
							if (current.enchantedRoad) {
								current.graphNode.penalty = 0;

							} else {
								current.graphNode.penalty = 500;
							}
						} else {
							// Example: a tile type with modified cost 2 gets penalty 2000, which
							// is two movement points.
							current.graphNode.penalty = (uint)(1000 * (modifiedTileCosts [(int)current.Type]));
						}
					} else {
						current.graphNode.walkable = false;
					}
				
				}
			}
		}

		// Searches run on graph 0, so the graph of the army's plane is installed there.
		if (AstarPath.active.graphs [0] != plane.Graph) {
			AstarPath.active.graphs [0] = plane.Graph;
		}
	}

	public void UpdateGraphForMe (bool avoidAllArmies = false)
	{
		UpdateGraphForMe (plane, avoidAllArmies);
	}

	public void UpdateGraphsForMe (bool avoidAllArmies = false)
	{
		foreach (WorldPlaneData plane in WorldUniverse.planes) {
			UpdateGraphForMe (plane, avoidAllArmies);
		}
	}

	/// <summary>
	/// Sets penalties on a plane for road building, using a unit of builder type made from a
	/// template. Tile types that unit can walk get 1000 times their cost; other types are blocked.
	/// </summary>
	public static void UpdateGrahpForRoadsBuild (WorldPlaneData plane)
	{
		WorldUnitData dummy = new WorldUnitData (Singleton<WorldArmyManager>.Me.unitsTemplate [1], -1, AIArmyType.BUILDERS);
		bool f;
		bool[] getter = D20Utils.GetArmyTileWalkability (dummy, plane.type, out f);
		int[] modifiedTileCosts = D20Utils.GetModifiedTileCostsForArmy (dummy);
		WorldTileData[,] tiles = plane.tiles;
		int x;
		int width = tiles.GetLength (0);
		int y;
		int height = tiles.GetLength (1);

		for (x = 0; x < width; x++) {
			for (y = 0; y < height; y++) {
				WorldTileData current = tiles [x, y];
				
				if (getter [(int)current.Type]) {
					current.graphNode.penalty = (uint)(1000 * modifiedTileCosts [(int)current.Type]);
				} else {
					current.graphNode.walkable = false;
				}
			}
		}
	}

	/// <summary>
	/// Blocking reachability check with the default options.
	/// </summary>
	public bool CanReachTile (WorldTileData dest)
	{
		WorldTileData wTDvrong;
		WorldTileData wTDlast;
		WorldTileData wTDTraversable;

		return CanReachTile (dest, false, null, out wTDvrong, out wTDlast, out wTDTraversable);
	}

	/// <summary>
	/// True only when a path exists and its start and end nodes match the army's tile and the
	/// destination tile.
	/// </summary>
	public bool CanReachTile (WorldTileData dest, bool findNonTraversableTile, List<WorldTileType> nonTraversableTypes, out WorldTileData firstNonTraversableTile, out WorldTileData lastNonTraversableTile, out WorldTileData lastTraversableTile)
	{
		PathReturnCode n;

		bool result = CanReachTile (dest, findNonTraversableTile, nonTraversableTypes, out n, out firstNonTraversableTile, out lastNonTraversableTile, out lastTraversableTile);

		return result && (n == PathReturnCode.OK);
	}

	public bool CanReachTile (WorldTileData dest, out PathReturnCode errorCode)
	{
		WorldTileData wTDvrong;
		WorldTileData wTDlast;
		WorldTileData wTDTraversable;

		return CanReachTile (dest, false, null, out errorCode, out wTDvrong, out wTDlast, out wTDTraversable);
	}

	/// <summary>
	/// Runs A* synchronously with WaitForPath. With findTraversableInfo, the search ignores
	/// walkability, and the path is scanned for three tiles: the first blocked tile of a listed
	/// type, the tile before it, and the last blocked listed tile before walkable ground resumes.
	/// The result then requires all three. errorCode reports whether the path's start and end nodes
	/// differ from or lack the requested tiles; a missing node overrides a mismatch.
	/// </summary>
	public bool CanReachTile (WorldTileData dest, bool findTraversableInfo, List<WorldTileType> nonTraversableTypes, out PathReturnCode errorCode, out WorldTileData firstNonTraversableTile, out WorldTileData lastNonTraversableTile, out WorldTileData lastTraversableTile)
	{
		firstNonTraversableTile = null;
		lastNonTraversableTile = null;
		lastTraversableTile = null;
		ABPath p = null;

		if (findTraversableInfo) {
			// Node.ignoreWalkable is static, so it is reset right after the search.
			Node.ignoreWalkable = true;
			p = new ABPath (Tile.Position, dest.Position);
			AstarPath.StartPath (p);
			AstarPath.WaitForPath (p);
			Node.ignoreWalkable = false;

			List<WorldTileData> n = ABPathUtils.GetTilePath (p, Tile.plane, false, false);

			for (int i = 0; i < n.Count; i++) {
				if ((firstNonTraversableTile == null) && !n [i].graphNode.walkable && nonTraversableTypes.Contains (n [i].Type)) {
					if (i > 0) {
						lastTraversableTile = n [i - 1];
					}

					firstNonTraversableTile = n [i];
				} else if ((firstNonTraversableTile != null) && n [i].graphNode.walkable && nonTraversableTypes.Contains (n [i - 1].Type)) {
					lastNonTraversableTile = n [i - 1];
				}
			}
		} else {
			p = new ABPath (Tile.Position, dest.Position);
			AstarPath.StartPath (p);
			AstarPath.WaitForPath (p);
		}

		errorCode = PathReturnCode.OK;
	

		if ((p.endNode != null) && (p.endNode != dest.graphNode) && (p.startNode != null) && (p.startNode != Tile.graphNode)) {
			errorCode = PathReturnCode.DIFFERENT_START_END_POINT;
		} else if ((p.endNode != null) && (p.endNode != dest.graphNode)) {
			errorCode = PathReturnCode.DIFFERENT_END_POINT;
		} else if ((p.startNode != null) && (p.startNode != Tile.graphNode)) {
			errorCode = PathReturnCode.DIFFERENT_START_POINT;
		}

		if ((p.endNode == null) && (p.startNode == null)) {
			errorCode = PathReturnCode.NO_START_END_POINT;
		} else if (p.startNode == null) {
			errorCode = PathReturnCode.NO_START_POINT;
		} else if (p.endNode == null) {
			errorCode = PathReturnCode.NO_END_POINT;
		}

		if (findTraversableInfo) {
			return !p.error && (firstNonTraversableTile != null) && (lastNonTraversableTile != null) && (lastTraversableTile != null);
		}

		return !p.error;
	}

	/// <summary>
	/// Adds to each counted unit's remaining points, clamped to the range 0 to points times 1000.
	/// </summary>
	void AddCurrentMovementPoints (int pointsToAdd)
	{
		bool forceTaken = false;

		foreach (WorldUnitData unit in units.Where((un) => un.movement.forceThisUnit)) {
			forceTaken = true;
			unit.currentMovementPoints += pointsToAdd;
			unit.currentMovementPoints = Mathf.Clamp (unit.currentMovementPoints, 0, unit.movement.points * 1000);
		}

		if (!forceTaken) {
			foreach (WorldUnitData unit in units) {
				unit.currentMovementPoints += pointsToAdd;
				unit.currentMovementPoints = Mathf.Clamp (unit.currentMovementPoints, 0, unit.movement.points * 1000);
			}
		}
	}

	/// <summary>
	/// Example: a unit with 3 points at 2500 goes to 1500 after removing 1000, and to 0 after
	/// removing 4000.
	/// </summary>
	public void SubstractCurrentMovementPoints (int pointsToRemove)
	{
		bool forceTaken = false;

		foreach (WorldUnitData unit in units.Where((un) => un.movement.forceThisUnit)) {
			forceTaken = true;
			unit.currentMovementPoints -= pointsToRemove;
			unit.currentMovementPoints = Mathf.Clamp (unit.currentMovementPoints, 0, unit.movement.points * 1000);
		}

		if (!forceTaken) {
			foreach (WorldUnitData unit in units) {
				unit.currentMovementPoints -= pointsToRemove;
				unit.currentMovementPoints = Mathf.Clamp (unit.currentMovementPoints, 0, unit.movement.points * 1000);
			}
		}
	}

	/// <summary>
	/// Refills every unit, forced or not, to ModifiedMovementPoints times 1000 and clears escaped.
	/// </summary>
	public void RestoreCurrentMovementPoints ()
	{
		int modifiedPoints = 0;

		foreach (WorldUnitData unit in units) {
			modifiedPoints = unit.ModifiedMovementPoints;
			unit.currentMovementPoints = unit.ModifiedMovementPoints * 1000;
			unit.escaped = false;
		}
	}

	public void UpdateArmyHeight (bool forceSetColliders = false)
	{
		displayHeight = GetArmyOnTileHeight (forceSetColliders);
	}

	/// <summary>
	/// Samples the ground height under the army during a move. Within half a tile of the centre,
	/// the current tile answers. Past that, the neighbour in that direction (diagonals included)
	/// answers, with the point given as its unit offset minus the army's offset. Example: an offset
	/// of (0.7, 0, 0.2) uses the right neighbour with point (0.3, 0, -0.2).
	/// </summary>
	float GetArmyOnTileHeight (bool forceSetColliders = false)
	{
		if ((displayPositionOffset.x <= 0.5f) && (displayPositionOffset.x >= -0.5f) && 
		    (displayPositionOffset.z <= 0.5f) && (displayPositionOffset.z >= -0.5f)) {
			return tile.GetHeight (displayPositionOffset, forceSetColliders);
		} else if (displayPositionOffset.x > 0.5f) {
			if (displayPositionOffset.z > 0.5f) {
				Vector3 p = Vector3.forward + Vector3.right;
				p.x -= displayPositionOffset.x;
				p.z -= displayPositionOffset.z;
				return tile.upRight.GetHeight (p, forceSetColliders);
			} else if (displayPositionOffset.z < -0.5f) {
				Vector3 p = Vector3.back + Vector3.right;
				p.x -= displayPositionOffset.x;
				p.z -= displayPositionOffset.z;
				return tile.downRight.GetHeight (p, forceSetColliders);
			} else {
				Vector3 p = Vector3.right - displayPositionOffset;
				return tile.right.GetHeight (p, forceSetColliders);
			}
		} else if (displayPositionOffset.x < -0.5f) {
			if (displayPositionOffset.z > 0.5f) {
				Vector3 p = Vector3.forward + Vector3.left;
				p.x -= displayPositionOffset.x;
				p.z -= displayPositionOffset.z;
				return tile.upLeft.GetHeight (p, forceSetColliders);
			} else if (displayPositionOffset.z < -0.5f) {
				Vector3 p = Vector3.back + Vector3.left;
				p.x -= displayPositionOffset.x;
				p.z -= displayPositionOffset.z;
				return tile.downLeft.GetHeight (p, forceSetColliders);
			} else {
				Vector3 p = Vector3.left - displayPositionOffset;
				return tile.left.GetHeight (p, forceSetColliders);
			}
		} else if (displayPositionOffset.z > 0.5f) {
			Vector3 p = Vector3.forward - displayPositionOffset;
			return tile.up.GetHeight (p, forceSetColliders);
		} else {
			Vector3 p = Vector3.back - displayPositionOffset;
			return tile.down.GetHeight (p, forceSetColliders);
		}
	}

	/// <summary>
	/// Creates or removes the army's scene model to match what the current player may see. With
	/// showArmiesEvenIfNotVisible, only whether the tile is shown matters. Otherwise the model
	/// needs the tile visible to the player and the army not invisible, unless it is the player's
	/// own army; on a feature tile, the army must also hold the tile and be either selected or not
	/// hidden by the feature. Hidden armies get movementSpeed 20 and shown ones 3, so unseen moves
	/// animate faster.
	/// </summary>
	public void UpdateArmySpawn ()
	{
		if (WorldArmyManager.showArmiesEvenIfNotVisible) {
			if (!isVisible && tile.IsShown && canBeVisible) {
				movementSpeed = 3f;
				armyGO = Singleton<WorldArmyManager>.Me.SpawnArmyGO (this);
				armyGO.transform.rotation = displayRotation;
				isVisible = true;
			}
		} else {
			if (!isVisible && tile.IsShown && canBeVisible) {
				if (IsCurrentPlayer || (!IsCurrentPlayer && tile.IsVisibleByCurrentPlayer && !IsInvisible)) {
					if (tile.worldFeature != null) {
						if ((tile.army == this) && (IsSelected || !tile.worldFeature.hideArmy)) {
							movementSpeed = 3f;
							armyGO = Singleton<WorldArmyManager>.Me.SpawnArmyGO (this);
							armyGO.transform.rotation = displayRotation;
							isVisible = true;

							if (tile.worldFeature.armyFlag != null) {
								tile.worldFeature.armyFlag.SetActive (false);
							}
						}
					} else {
						movementSpeed = 3f;
						armyGO = Singleton<WorldArmyManager>.Me.SpawnArmyGO (this);
						armyGO.transform.rotation = displayRotation;
						isVisible = true;
					}
				}
			}
		}

		if (WorldArmyManager.showArmiesEvenIfNotVisible) {
			if (isVisible && !tile.IsShown) {
				Singleton<WorldArmyManager>.Me.RemoveArmyGO (this);
				isVisible = false;
				movementSpeed = 20f;
			}
		} else {
			if (isVisible && ((!tile.IsShown || !tile.IsVisibleByCurrentPlayer) || (IsInvisible && !IsCurrentPlayer))) {
				Singleton<WorldArmyManager>.Me.RemoveArmyGO (this);
				isVisible = false;
				movementSpeed = 20f;
			} else if (isVisible && (tile.worldFeature != null)) {
				if ((tile.army == this) && !IsSelected && tile.worldFeature.hideArmy) {
					Singleton<WorldArmyManager>.Me.RemoveArmyGO (this);
					isVisible = false;
					movementSpeed = 20f;
				}

				// The feature's army flag is turned on whenever the player sees the tile.
				if (tile.IsVisibleByCurrentPlayer && (tile.worldFeature.armyFlag != null)) {
					tile.worldFeature.armyFlag.SetActive (true);
				}
			}
		}
	}

	public void MakeVisible ()
	{
		foreach (WorldUnitData unit in units) {
			unit.isInvisible = false;
		}
	}

	/// <summary>
	/// Only units able to turn invisible change, so the army as a whole stays visible if any unit
	/// cannot.
	/// </summary>
	public void MakeInvisible ()
	{
		foreach (WorldUnitData unit in units.Where((u) => u.CanBeInvisible)) {
			unit.isInvisible = true;
		}
	}

	public void UpdateVisibleTiles ()
	{
		if (!tile.IsFake) {
			UpdateVisibleTiles (tile, tile, false, false, -1);
		}
	}

	/// <summary>
	/// Runs only the removal pass around the current tile, with an optional radius.
	/// </summary>
	public void UpdateVisibleTilesBeforeChange (int viewDistance = -1)
	{
		if (!tile.IsFake) {
			UpdateVisibleTiles (tile, tile, true, false, viewDistance);
		}
	}

	/// <summary>
	/// Runs only the add pass around the current tile, with an optional radius.
	/// </summary>
	public void UpdateVisibleTilesAfterChange (int viewDistance = -1)
	{
		if (!tile.IsFake) {
			UpdateVisibleTiles (tile, tile, false, true, viewDistance);
		}
	}

	/// <summary>
	/// Moves this faction's sight: tiles within the view radius of tileToRemove get SetVisibleBy
	/// false, and tiles around tileToAdd get true; either pass can be skipped. Both walk the same
	/// square of side 2d+1 by neighbour links, starting d steps left and down and going up each
	/// column, and keep only tiles whose plane distance to the centre is at most d. Example: d = 2
	/// scans a 5 by 5 square.
	/// </summary>
	void UpdateVisibleTiles (WorldTileData tileToAdd, WorldTileData tileToRemove, 
	                         bool skipAdd = false, bool skipRemove = false, int viewDistance = -1)
	{
		WorldTileData savedTileToAdd;
		WorldTileData savedTileToRemove;
		WorldTileData savedTileToAdd2 = tileToAdd;
		WorldTileData savedTileToRemove2 = tileToRemove;
		
		_viewDistance = viewDistance != -1 ? viewDistance : ViewDistance;


		for (int i = 0; i < _viewDistance; i++) {
			tileToAdd = tileToAdd.left;
			tileToRemove = tileToRemove.left;
		}

		for (int j = 0; j < _viewDistance; j++) {
			tileToAdd = tileToAdd.down;
			tileToRemove = tileToRemove.down;
		}
		
		for (int i = 0; i < _viewDistance * 2 + 1; i++) {
			savedTileToAdd = tileToAdd;
			savedTileToRemove = tileToRemove;

			for (int j = 0; j < _viewDistance * 2 + 1; j++) {
				if (!skipRemove && Plane.Distance (tileToRemove, savedTileToRemove2) <= _viewDistance) {
					tileToRemove.SetVisibleBy (faction, false, true);
					tileToRemove.Inform (false, true);
				}

				if (!skipAdd && Plane.Distance (tileToAdd, savedTileToAdd2) <= _viewDistance) {
					tileToAdd.SetVisibleBy (faction, true, true);

					tileToAdd.Inform (false, true);

					// While a save is loading, no factions meet.
					if (!WorldGlobal.isLoadGame) {
						if (tileToAdd.army != null) {
							// Seeing an army meets its faction, unless that army is invisible and
							// belongs to this same faction.
							if (!tileToAdd.army.IsInvisible ||
							    (tileToAdd.army.IsInvisible && (tileToAdd.army.faction != faction))) {
								
								WorldFaction faction2 = tileToAdd.army.faction;
								WorldTurnManager.MeetTwoLords(faction, faction2);
							}
						}

						if ((tileToAdd.worldFeature != null) && tileToAdd.worldFeature.IsCity) {
							WorldTurnManager.MeetTwoLords(faction, tileToAdd.worldFeature.CapturedBy);
						}
					}
				}
					
				tileToAdd = tileToAdd.up;
				tileToRemove = tileToRemove.up;
			}

			tileToAdd = savedTileToAdd.right;
			tileToRemove = savedTileToRemove.right;
		}

		// A sorcerer faction also meets every faction it has not yet met that can see the army's
		// centre tile.
		if (!skipAdd && !WorldGlobal.isLoadGame && faction.IsSorcerer) {
			foreach (KeyValuePair<WorldFaction, AIDiplomacyStats> data in faction.AIStats.diplomacyStats.Where((k) => !k.Value.everMet)) {
				if (savedTileToAdd2.IsVisibleBy (data.Key)) {
					WorldTurnManager.MeetTwoLords (faction, data.Key);
				}
			}
		}

		if (faction == WorldGlobal.currentPlayerFaction) {
			WorldGlobal.mapControl.RefreshVisibilityPlanes ();
		}
	}

	/// <summary>
	/// Picks the strongest forced unit that is not busy. If there is none, the first unit leads,
	/// which needs a non-empty army. A new leader respawns the model of a visible army.
	/// </summary>
	public void FindLeader ()
	{
		WorldUnitData prevLeader = leader;
		int newPos = -1;
		float oldStr = -1f;
		float newStr = 0f;

		for (int i = 0; i < units.Count; i++) {
			if (!units [i].movement.forceThisUnit) {
				continue;
			}

			if (busyUnits.Contains (units [i])) {
				continue;
			}

			newStr = units [i].GetUnitStrength (false);

			if (newStr > oldStr) {
				oldStr = newStr;
				newPos = i;
			}
		}

		if (newPos > -1) {
			leader = units [newPos];
		} else {
			leader = units [0];
		}

		if ((prevLeader != leader) && isVisible) {
			Singleton<WorldArmyManager>.Me.RespawnArmy (this);
		}
	}

	/// <summary>
	/// Uses A's plane to measure between both armies' tiles.
	/// </summary>
	public static float Distance (WorldArmyData A, WorldArmyData B)
	{
		return A.Plane.Distance (A.Tile, B.Tile, false);
	}

	public override string ToString ()
	{
		// Requires AIStats and faction to be set.
		return id.ToString () + " " + (tile != null ? tile.ToString () : "No tile") + "\n" + AIStats.Type.ToString () + " " + faction.ToString ();
	}

	/// <summary>
	/// An army that moved this turn heals only inside a city its own faction holds.
	/// </summary>
	public void NaturalHealing (float globalMultiplier, float lordMultiplier, bool fullHeal)
	{
		if (movedThisTurn && (((tile.worldFeature == null) || (tile.worldFeature.GetType () != typeof(WFCity))) || ((tile.worldFeature as WFCity).CapturedBy != faction))) {
			return;
		}

		foreach (WorldUnitData unit in units) {
			if (unit.stats.localFlags [2] == 0) {
				if (fullHeal) {
					unit.stats.hitPoints = unit.stats.MaxHitPoints;
				} else {
					// Heal amount is (base healing + lordMultiplier) times (globalMultiplier + the
					// unit's modifier + 0.25 per Healer tier) times max HP, truncated and capped
					// at max. Example: Healer tier 2 adds 0.5 to the second factor.
					unit.stats.hitPoints += (int)((Constants.Other.naturalHealing + lordMultiplier) * 
					                              (globalMultiplier + unit.stats.naturalHealingModifier +
						unit.stats.AbTier (SpecialAbility.Healer) * 0.25f) * unit.stats.MaxHitPoints);
					
					if (unit.stats.hitPoints > unit.stats.MaxHitPoints) {
						unit.stats.hitPoints = unit.stats.MaxHitPoints;
					}
				}
			}

			// Figure counts are refreshed for every unit, including those skipped above.
			unit.stats.RefreshFigureCount ();
		}
	}

	/// <summary>
	/// Sums the Armsmaster tiers of all units and gives every unit 50 experience per tier. Example:
	/// two units with tiers 1 and 2 give each unit 150.
	/// </summary>
	public void Armsmaster ()
	{
		int experience = 0;
		int temp;
		
		
		for (int i = 0; i < units.Count; i++) {
			temp = 0;
			if (units [i].stats.HasAbility (SpecialAbility.Armsmaster, out temp)) {
				experience += temp;
			}
		}

		for (int i = 0; i < units.Count; i++) {
			units [i].stats.ReceiveExperience (experience * 50, faction);
		}

		Singleton<WorldArmyManager>.Me.StartCoroutine (WorldGUI.lvlUpPanel.Prepare ());
	}

	public void ApplySpellEffects ()
	{

	}

	public float GetArmyStrength ()
	{
		float result = 0f;

		for (int i = 0; i < units.Count; i++) {
			result += units [i].GetUnitStrength (false);
		}

		return result;
	}
	
	/// <summary>
	/// A fake tile accepts any army; otherwise the army's walkability for the tile's plane type
	/// decides. This call also updates the flying field.
	/// </summary>
	public bool CanStandHere(WorldTileData tile)
	{
		if (tile.IsFake) {
			return true;
		} else {
			return D20Utils.GetArmyTileWalkability(units, tile.plane.type, out flying)[(int)tile.Type];
		}
	}

	public bool CanStandHere (WorldTileType tileType, PlaneType planeType)
	{
		bool f;
		return D20Utils.GetArmyTileWalkability (units, planeType, out f) [(int)tileType];
	}

	public bool CanSeeInvisible ()
	{
		return units.Any ((a) => a.stats.CanSeeInvisible);
	}

	/// <summary>
	/// Living units with Regeneration recover a tenth of their per-figure max HP, at least 1,
	/// capped at max HP. Example: a per-figure max of 25 gives 2, and 8 gives 1.
	/// </summary>
	public void Regeneration ()
	{
		foreach (WorldUnitData unit in units) {
			if (!unit.stats.HasAbility (SpecialAbility.Undead) && !unit.stats.HasAbility (SpecialAbility.Construct) &&
			    unit.stats.HasAbility (SpecialAbility.Regeneration)) {
				int regenAmount = (int)(unit.stats.MaxHitPointsPerFigure * 0.1);
				
				if (regenAmount < 1) {
					regenAmount = 1;
				}
				
				unit.stats.hitPoints = Mathf.Clamp (unit.stats.hitPoints + regenAmount, 0, unit.stats.MaxHitPoints);
			}
		}
	}
}
