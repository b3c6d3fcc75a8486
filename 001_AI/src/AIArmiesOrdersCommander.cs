/*
 * Chooses and issues orders for the armies of one faction during the AI turn. ManageArmies runs
 * two passes: PrepareArmyToSetOrders resets per-army state and may swap army types,
 * ConsolidateArmies can optionally move weak armies together, SetOrders picks orders by faction
 * kind (sorcerer, neutral-city or roamings) and army type, and then each army's ResolveOrders
 * coroutine runs before the next army is handled. These calls share state through each army's
 * AIStats. setOrdersReady decides whether SetOrders runs, and turnsWithoutOrder,
 * countTurnsWithNewType and turnsWithNewType track idle armies so that preparation can switch
 * their type for a few turns. The static SetWaypoints family turns an order's MOVE and BUILD steps
 * into waypoint tiles, and can assign a landing army to carry an army across sea.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds no fields. Every method works on the armies passed in and on global objects such as
/// WorldGlobal.ai, WorldArmyManager and WorldFeaturesManager, so one instance can handle any
/// faction.
/// </summary>
public class AIArmiesOrdersCommander
{
	/// <summary>
	/// Coroutine that runs the order cycle twice. Each army's ResolveOrders coroutine is yielded
	/// through WorldGlobal.ai, so armies act one after another, and later armies in the list see
	/// the results of earlier ones. When consolidateArmies is true, ConsolidateArmies runs after
	/// preparation in both passes.
	/// </summary>
	public IEnumerator ManageArmies(WorldFaction faction, bool consolidateArmies = false)
	{
		List<WorldArmyData> armies = null;
		int phase = 0;
		while (phase < 2)
		{
			if (phase == 0)
			{
				// Phase 0 works on a copy, so armies added to or removed from faction.armies while
				// orders resolve do not change the list being iterated.
				armies = new List<WorldArmyData>(faction.armies);
			}
			else
			{
				// Phase 1 takes only armies that are in faction.armies now but not in the list
				// left at the end of phase 0. Example: phase 0 ends with [A, B], and C was added
				// to the faction while B resolved, so phase 1 gets [C]. Armies already handled are
				// not prepared or ordered a second time.
				armies = faction.armies.Except(armies).ToList<WorldArmyData>();
			}
			WorldAI.currentPhase = AIPhase.ARMIES_ORDERS;
			foreach (WorldArmyData preparedArmy in armies)
			{
				// Every army is prepared before any army gets orders, so all type swaps and leader
				// destinations are in place first. The IsStillInFaction filter below drops armies
				// that preparation took out of the faction.
				this.PrepareArmyToSetOrders(preparedArmy);
			}
			armies = (from a in armies
			where a.IsStillInFaction
			select a).ToList<WorldArmyData>();
			if (consolidateArmies)
			{
				// Consolidation moves armies around, so the list is filtered by IsStillInFaction
				// again before orders are set.
				this.ConsolidateArmies(faction);
				armies = (from a in armies
				where a.IsStillInFaction
				select a).ToList<WorldArmyData>();
			}
			foreach (WorldArmyData army in armies)
			{
				// Armies whose preparation returned early keep setOrdersReady false: inconsistent
				// ones, incomplete ones, and those just given TRY_MERGE. They get no new order
				// here but still resolve the orders they already hold. Passing false skips the
				// checks that PrepareArmyToSetOrders has just run.
				if (army.AIStats.setOrdersReady)
				{
					this.SetOrders(army, false);
				}
				// Checked again because orders resolved for armies earlier in the list can take
				// this one out of the faction before its turn comes.
				if (army.IsStillInFaction)
				{
					yield return WorldGlobal.ai.StartCoroutine(army.AIStats.ResolveOrders());
				}
			}
			phase++;
		}
	}

	/// <summary>
	/// Fills waypoints on the order's elemental steps and reports whether the order can be carried
	/// out. PATROL_AROUND always returns true. BUILD_ROAD depends on finding a road path. Every
	/// other type goes through SetMoveWaypoints, the only branch that can return a ship and a merge
	/// point; both are null otherwise.
	/// </summary>
	public static bool SetWaypoints(WorldArmyData army, AIArmyOrder order, out WorldArmyData ship, out WorldTileData shipMergePoint)
	{
		if (order.type != AIArmyOrderType.PATROL_AROUND && order.type != AIArmyOrderType.BUILD_ROAD)
		{
			return AIArmiesOrdersCommander.SetMoveWaypoints(army, order, out ship, out shipMergePoint);
		}
		ship = null;
		shipMergePoint = null;
		if (order.type == AIArmyOrderType.BUILD_ROAD)
		{
			return AIArmiesOrdersCommander.SetBuildRoadWaypoints(army, order);
		}
		AIArmiesOrdersCommander.SetPatrolWaypoints(army, order);
		return true;
	}

	/// <summary>
	/// Gives each MOVE elemental order its target as the single waypoint when the army can get
	/// there, either by land on its own plane, by a landing army acting as ship, or by a
	/// cross-plane path. Returns false when some target stays unreachable. A sea crossing with no
	/// free landing army also stops the loop, so later MOVE steps are left untouched. ship and
	/// shipMergePoint end up holding the last landing army assigned and its merge point.
	/// </summary>
	private static bool SetMoveWaypoints(WorldArmyData army, AIArmyOrder order, out WorldArmyData ship, out WorldTileData shipMergePoint)
	{
		bool result = true;
		ship = null;
		shipMergePoint = null;
		WorldTileData landingWaitTile = null;
		foreach (AIArmyElementalOrder elementalOrder in from e in order.elementalOrders
		where e.type == AIArmyElementalOrderType.MOVE
		select e)
		{
			if (army.Tile.plane == elementalOrder.target.plane)
			{
				army.UpdateGraphForMe(army.Plane, true);
				PathReturnCode pathCode;
				if (army.CanReachTile(elementalOrder.target, out pathCode))
				{
					elementalOrder.waypoints.Add(elementalOrder.target);
					continue;
				}
				if (order.CanUseShips)
				{
					WorldTileData firstNonTraversableTile;
					WorldTileData shipTarget;
					WorldTileData mergePoint;
					// This overload is given SEA and SHORE as extra tile types and fills three out
					// values: a first non-traversable tile, a ship target and a merge point. The
					// ship route is used only when that tile is sea, or is shore on a plane whose
					// generator sea type is SEA.
					if (army.CanReachTile(elementalOrder.target, true, new List<WorldTileType>
					{
						WorldTileType.SEA,
						WorldTileType.SHORE
					}, out firstNonTraversableTile, out shipTarget, out mergePoint) && (firstNonTraversableTile.Type == WorldTileType.SEA || (firstNonTraversableTile.Type == WorldTileType.SHORE && firstNonTraversableTile.plane.generatorInfo.seaType == WorldTileType.SEA)))
					{
						// If the faction has no LANDING army, the army is set to wait at the merge
						// point. result becomes false and the loop over MOVE steps ends.
						List<WorldArmyData> landingArmies = (from a in army.faction.armies
						where a.AIStats.Type == AIArmyType.LANDING
						select a).ToList<WorldArmyData>();
						if (landingArmies.Count == 0)
						{
							landingWaitTile = mergePoint;
							result = false;
							break;
						}
						bool shipFound = false;
						// Landing armies are tried nearest first to the blocked tile. One that
						// already holds a SHIP or WAIT_FOR_MERGE order is skipped, so it is not
						// handed a second crossing here.
						foreach (WorldArmyData landingArmy in from aa in landingArmies
						orderby WorldTileData.Distance(aa.Tile, firstNonTraversableTile, false)
						select aa)
						{
							if (!landingArmy.AIStats.ContainsOrder(AIArmyOrderType.SHIP) && !landingArmy.AIStats.ContainsOrder(AIArmyOrderType.WAIT_FOR_MERGE))
							{
								landingArmy.UpdateGraphForMe(false);
								if (landingArmy.CanReachTile(firstNonTraversableTile, out pathCode))
								{
									// The chosen landing army drops its orders, waits at the
									// blocked tile to merge with this army, then sails to
									// shipTarget. aIIDToSplit records this army's AIID on it.
									landingArmy.AIStats.RemoveOrders();
									landingArmy.AIStats.AddOrder(AIArmyOrderType.WAIT_FOR_MERGE, firstNonTraversableTile, army, false, true, false, null);
									landingArmy.AIStats.AddOrder(AIArmyOrderType.SHIP, shipTarget, null, false, false, true, null);
									landingArmy.AIStats.aIIDToSplit = army.AIStats.AIID;
									shipFound = true;
									ship = landingArmy;
									shipMergePoint = mergePoint;
									break;
								}
							}
						}
						if (shipFound)
						{
							// No waypoint is added on this path, but continue skips the
							// empty-waypoint check, so result stays true. The caller learns about
							// the crossing through ship and shipMergePoint.
							continue;
						}
						landingWaitTile = mergePoint;
						result = false;
						break;
					}
				}
				bool crossPlane;
				// Reached when the land test fails and no ship crossing was used. A path of more
				// than one tile counts as a route, which may pass through other planes.
				List<WorldTileData> path = WorldUniverse.FindCrossPlanePath(army.Tile, elementalOrder.target, army, out crossPlane);
				if (path != null && path.Count > 1)
				{
					elementalOrder.waypoints.Add(elementalOrder.target);
					continue;
				}
			}
			else
			{
				bool crossPlane;
				List<WorldTileData> path = WorldUniverse.FindCrossPlanePath(army.Tile, elementalOrder.target, army, out crossPlane);
				if (path != null && path.Count > 1)
				{
					elementalOrder.waypoints.Add(elementalOrder.target);
					continue;
				}
			}
			// Marks failure only. Unlike the ship failures above, the loop carries on with the
			// remaining MOVE steps.
			if (elementalOrder.waypoints.Count == 0)
			{
				result = false;
			}
		}
		// Set only by the two sea-crossing failures. The army's own orders are replaced by a
		// WAIT_FOR_LANDING order at the merge point.
		if (landingWaitTile != null)
		{
			army.AIStats.RemoveOrders();
			army.AIStats.AddOrder(AIArmyOrderType.WAIT_FOR_LANDING, landingWaitTile, null, false, true, false, null);
		}
		return result;
	}

	/// <summary>
	/// Gives each MOVE elemental order one random reachable tile from the ring between
	/// GetPatrolCityRange minus 4 and GetPatrolCityRange around the order's current target.
	/// Example: the ring has 40 tiles and there are 3 MOVE steps. 20 tiles are dropped at random,
	/// the rest are tested for reachability, and the list is shuffled again before each step takes
	/// its first tile. When no reachable tile is left, a step gets no waypoint.
	/// </summary>
	private static void SetPatrolWaypoints(WorldArmyData army, AIArmyOrder order)
	{
		WorldTileData target = order.CurrentElementalOrder.target;
		int patrolCityRange = army.Sorcerer.AIStats.GetPatrolCityRange(null);
		int minRange = patrolCityRange - 4;
		List<WorldTileData> tiles = target.NeighboursRadiusX(minRange, patrolCityRange);
		int moveOrdersCount = (from eo in order.elementalOrders
		where eo.type == AIArmyElementalOrderType.MOVE
		select eo).Count<AIArmyElementalOrder>();
		// Removes half the ring, rounded down, but never so many that fewer tiles than MOVE steps
		// remain. Example: 5 tiles and 4 steps give removeCount 2; since 5 - 2 = 3 < 4, only 1
		// tile is removed. With fewer tiles than steps the count goes negative and nothing is
		// removed.
		int removeCount = tiles.Count / 2;
		if (tiles.Count - removeCount < moveOrdersCount)
		{
			removeCount = tiles.Count - moveOrdersCount;
		}
		for (int i = 0; i < removeCount; i++)
		{
			int index = UnityEngine.Random.Range(0, tiles.Count);
			tiles.RemoveAt(index);
		}
		army.UpdateGraphForMe(army.Plane, true);
		List<WorldTileData> reachableTiles = new List<WorldTileData>();
		foreach (WorldTileData tile in tiles)
		{
			if (army.CanReachTile(tile))
			{
				reachableTiles.Add(tile);
			}
		}
		foreach (AIArmyElementalOrder elementalOrder in from eox in order.elementalOrders
		where eox.type == AIArmyElementalOrderType.MOVE
		select eox)
		{
			reachableTiles.Shuffle<WorldTileData>();
			if (reachableTiles.Count > 0)
			{
				elementalOrder.waypoints.Add(reachableTiles[0]);
			}
			reachableTiles.Remove(elementalOrder.CurrentWaypoint);
		}
	}

	/// <summary>
	/// Expects elementalOrders[0] to be the move step and [1] the build step. Example: the default
	/// road from order.start to order.Target is [t0..t5], and t0, t1 and t5 already have roads. The
	/// build step gets [t2, t3, t4] and the move step goes to t2. Returns false when no road path
	/// is found or every tile on it is already road.
	/// </summary>
	private static bool SetBuildRoadWaypoints(WorldArmyData army, AIArmyOrder order)
	{
		AIArmyElementalOrder moveOrder = order.elementalOrders[0];
		AIArmyElementalOrder buildOrder = order.elementalOrders[1];
		List<WorldTileData> path;
		if (!WorldTileData.GetDefaultRoad(order.start, order.Target, out path))
		{
			return false;
		}
		buildOrder.waypoints = (from t in path
		where !t.IsRoad
		select t).ToList<WorldTileData>();
		if (buildOrder.waypoints.Count <= 0)
		{
			return false;
		}
		moveOrder.waypoints = new List<WorldTileData>
		{
			buildOrder.waypoints[0]
		};
		return true;
	}

	/// <summary>
	/// Gives the army new orders based on its faction kind and AIStats.Type, mostly by running
	/// simulated fights (AIAutoBattle.TestFight) against candidates ordered nearest first. With
	/// prepareOrdersIncluded it first repeats the consistency, completeness and idle-type checks of
	/// PrepareArmyToSetOrders; ManageArmies passes false. If the army ends with no current order,
	/// turnsWithoutOrder grows, which later lets preparation swap its type. Several cases return
	/// early and so skip that count.
	/// </summary>
	private void SetOrders(WorldArmyData army, bool prepareOrdersIncluded)
	{
		Logger.Log("SET ORDERS: " + army, WorldGlobal.ai, 0);
		if (prepareOrdersIncluded)
		{
			if (!army.AIStats.ConsistentArmy)
			{
				Logger.Log("Army is not consistent. Trying to change that", WorldGlobal.ai, 1);
				army.AIStats.MakeArmyConsistent();
				if (!army.IsStillInFaction)
				{
					Logger.Log("Army is not in faction.", WorldGlobal.ai, 1);
					Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
					return;
				}
				if (!army.AIStats.ConsistentArmy)
				{
					Logger.Log("Army is still not consistent.", WorldGlobal.ai, 1);
					Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
					return;
				}
			}
			if (!army.AIStats.CompleteArmy)
			{
				if (army.AIStats.HasLastGroupUnit)
				{
					if (army.AIStats.CurrentOrder == null)
					{
						army.AIStats.AddOrder(AIArmyOrderType.TRY_MERGE, army.leader.AIArmyDest, null, false, true, true, null);
						Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
						return;
					}
				}
				else
				{
					Logger.Log("Army is not complete and group in single city is still not complete.", WorldGlobal.ai, 1);
					Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
					return;
				}
			}
		}
		// An army whose current order has the interruptible flag set keeps that order and gets
		// nothing new this turn.
		if (army.AIStats.CurrentOrder != null && army.AIStats.CurrentOrder.interruptible)
		{
			Logger.Log("Army has interruptible current order.", WorldGlobal.ai, 1);
			Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
			return;
		}
		if (prepareOrdersIncluded)
		{
			if (army.AIStats.turnsWithoutOrder > 3)
			{
				army.AIStats.turnsWithoutOrder = 0;
				army.AIStats.countTurnsWithNewType = true;
				if (army.AIStats.Type == AIArmyType.FIELD)
				{
					army.AIStats.Type = AIArmyType.SCOUT;
				}
				Logger.Log("Army change type: " + army.AIStats.Type, WorldGlobal.ai, 1);
			}
			if (army.AIStats.countTurnsWithNewType)
			{
				army.AIStats.turnsWithNewType++;
				if (army.AIStats.turnsWithNewType > 3)
				{
					army.AIStats.Type = army.AIStats.originalType;
					army.AIStats.RemoveOrders();
					army.AIStats.countTurnsWithNewType = false;
					army.AIStats.turnsWithNewType = 0;
					army.AIStats.turnsWithoutOrder = 0;
					Logger.Log("Army change type back: " + army.AIStats.Type, WorldGlobal.ai, 1);
				}
			}
		}
		// The first switch handles sorcerer roles that behave the same in war and peace, and most
		// of its cases return. Two cases break out instead: SIPHON when it finds no node, and
		// SCOUT after picking an explore tile. They then pass through the war or peace switch,
		// which has no case for them, and reach the idle count.
		if (army.faction.IsSorcerer)
		{
			switch (army.AIStats.Type)
			{
			case AIArmyType.BUILDERS:
			{
				// Road planning centres on the nearest own city. From the capital, it links the
				// capital to the nearest city not yet handled. Elsewhere, it first links this city
				// to the capital, then orders roads from other cities, nearest to the army first,
				// to the capital. A candidate is skipped when a road already exists or a BUILDERS
				// army holds a matching BUILD_ROAD order in either direction. This case always
				// returns, so a builder with nothing to do is not counted as idle.
				WFCity nearestCity = Singleton<WorldFeaturesManager>.Me.GetNearestCity(army.Tile, army.faction);
				WFCity sorcererCapital = ((WorldSorcererLord)army.faction).AICapital;
				if (nearestCity != null)
				{
					// Only builders that hold a BUILD_ROAD order are listed, so the GetOrder calls
					// in the loops below always find one.
					List<WorldArmyData> builders = (from a in Singleton<WorldArmyManager>.Me.GetAIArmiesOfType(AIArmyType.BUILDERS, army.faction)
					where a.AIStats.ContainsOrder(AIArmyOrderType.BUILD_ROAD)
					select a).ToList<WorldArmyData>();
					if (nearestCity.IsAICapital)
					{
						foreach (WFCity building in from cc in army.faction.cities
						orderby WorldTileData.Distance(nearestCity.tile, cc.tile, false)
						select cc)
						{
							if (nearestCity == building)
							{
								continue;
							}
							bool roadPlanned = false;
							for (int i = 0; i < builders.Count; i++)
							{
								AIArmyOrder order = builders[i].AIStats.GetOrder(AIArmyOrderType.BUILD_ROAD);
								if ((order.start == nearestCity.tile && order.target == building.tile) || (order.target == nearestCity.tile && order.start == building.tile))
								{
									roadPlanned = true;
									break;
								}
							}
							if (!roadPlanned && !WorldTileData.IsRoadBetween(nearestCity.tile, building.tile))
							{
								army.AIStats.AddOrder(AIArmyOrderType.BUILD_ROAD, building.tile, null, false, false, true, nearestCity.tile);
								return;
							}
						}
					}
					else
					{
						bool roadPlanned = false;
						for (int j = 0; j < builders.Count; j++)
						{
							AIArmyOrder capitalOrder = builders[j].AIStats.GetOrder(AIArmyOrderType.BUILD_ROAD);
							if ((capitalOrder.start == nearestCity.tile && capitalOrder.target == sorcererCapital.tile) || (capitalOrder.target == nearestCity.tile && capitalOrder.start == sorcererCapital.tile))
							{
								roadPlanned = true;
								break;
							}
						}
						if (!roadPlanned && !WorldTileData.IsRoadBetween(nearestCity.tile, sorcererCapital.tile))
						{
							army.AIStats.AddOrder(AIArmyOrderType.BUILD_ROAD, sorcererCapital.tile, null, false, false, true, nearestCity.tile);
							return;
						}
						foreach (WFCity otherBuilding in from cc in army.faction.cities
						orderby WorldTileData.Distance(army.Tile, cc.tile, false)
						select cc)
						{
							if (nearestCity == otherBuilding || otherBuilding.IsAICapital)
							{
								continue;
							}
							roadPlanned = false;
							for (int k = 0; k < builders.Count; k++)
							{
								AIArmyOrder otherOrder = builders[k].AIStats.GetOrder(AIArmyOrderType.BUILD_ROAD);
								if ((otherOrder.start == nearestCity.tile && otherOrder.target == otherBuilding.tile) || (otherOrder.target == nearestCity.tile && otherOrder.start == otherBuilding.tile))
								{
									roadPlanned = true;
									break;
								}
							}
							if (!roadPlanned && !WorldTileData.IsRoadBetween(otherBuilding.tile, sorcererCapital.tile))
							{
								army.AIStats.AddOrder(AIArmyOrderType.BUILD_ROAD, sorcererCapital.tile, null, false, false, true, otherBuilding.tile);
								return;
							}
						}
					}
				}
				return;
			}
			case AIArmyType.CORRUPTERS:
				// Targets tiles next to the city at the leader's destination that can be corrupted
				// and that no CORRUPTERS army already holds a CORRUPT order for, nearest to this
				// army first. Relies on the leader's AIArmyDest being set; for sorcerer armies,
				// PrepareArmyToSetOrders sets it when PickArmyDest returns a city.
				if (army.leader.AIArmyDest.worldFeature != null && army.leader.AIArmyDest.worldFeature.IsCity)
				{
					List<WorldTileData> corruptTiles = (from t in (army.leader.AIArmyDest.worldFeature as WFCity).AdjacentTileList
					where t.CanBeCorrupted
					select t).ToList<WorldTileData>();
					List<WorldTileData> corruptersTarget = (from a in Singleton<WorldArmyManager>.Me.GetAIArmiesOfType(AIArmyType.CORRUPTERS, army.faction)
					where a.AIStats.ContainsOrder(AIArmyOrderType.CORRUPT)
					select a).Select((WorldArmyData a) => a.AIStats.GetOrder(AIArmyOrderType.CORRUPT).Target).ToList<WorldTileData>();
					corruptTiles = (from t in corruptTiles
					where !corruptersTarget.Contains(t)
					orderby WorldTileData.Distance(t, army.Tile, false)
					select t).ToList<WorldTileData>();
					if (corruptTiles.Count > 0)
					{
						army.AIStats.AddOrder(AIArmyOrderType.CORRUPT, corruptTiles[0], null, false, false, true, null);
					}
					else
					{
						Logger.Log("Nothing to corrupt.", WorldGlobal.ai, 1);
					}
				}
				else
				{
					Logger.Log("Don't know where to corrupt.", WorldGlobal.ai, 1);
				}
				Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
				return;
			// Same scheme as CORRUPTERS, using CanBePurify tiles and PURIFY orders, so a tile
			// already claimed by a purifier army is not picked again.
			case AIArmyType.PURIFIERS:
				if (army.leader.AIArmyDest.worldFeature != null && army.leader.AIArmyDest.worldFeature.IsCity)
				{
					List<WorldTileData> purifyTiles = (from t in (army.leader.AIArmyDest.worldFeature as WFCity).AdjacentTileList
					where t.CanBePurify
					select t).ToList<WorldTileData>();
					List<WorldTileData> purifiersTarget = (from a in Singleton<WorldArmyManager>.Me.GetAIArmiesOfType(AIArmyType.PURIFIERS, army.faction)
					where a.AIStats.ContainsOrder(AIArmyOrderType.PURIFY)
					select a).Select((WorldArmyData a) => a.AIStats.GetOrder(AIArmyOrderType.PURIFY).Target).ToList<WorldTileData>();
					purifyTiles = (from t in purifyTiles
					where !purifiersTarget.Contains(t)
					orderby WorldTileData.Distance(t, army.Tile, false)
					select t).ToList<WorldTileData>();
					if (purifyTiles.Count > 0)
					{
						army.AIStats.AddOrder(AIArmyOrderType.PURIFY, purifyTiles[0], null, false, false, true, null);
					}
					else
					{
						Logger.Log("Nothing to purify.", WorldGlobal.ai, 1);
					}
				}
				else
				{
					Logger.Log("Don't know where to purify.", WorldGlobal.ai, 1);
				}
				Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
				return;
			// The first unit with the CITIES AI type decides the race passed to FindTileForCity,
			// which is searched on the army's plane around the capital. Without such a unit the
			// army becomes a SCOUT and loses its orders. When no tile is found, the old orders are
			// kept.
			case AIArmyType.SETTLERS:
			{
				WorldUnitData settler = army.units.Find((WorldUnitData u) => u.template.AITypes.Contains(AIUnitType.CITIES));
				if (settler != null)
				{
					FactionRace race = settler.template.race;
					WorldTileData cityTile = Singleton<WorldFeaturesManager>.Me.FindTileForCity(race, army.Tile.plane, army.Sorcerer.AICapital.tile, 30f);
					if (cityTile != null)
					{
						army.AIStats.RemoveOrders();
						army.AIStats.AddOrder(AIArmyOrderType.FOUND_CITY, cityTile, null, false, false, true, null);
					}
					else
					{
						Logger.Log("Don't know where found city", WorldGlobal.ai, 1);
					}
				}
				else
				{
					army.AIStats.Type = AIArmyType.SCOUT;
					army.AIStats.RemoveOrders();
					Logger.Log("Doesn't have settler", WorldGlobal.ai, 1);
					Logger.Log("Army change type: " + army.AIStats.Type, WorldGlobal.ai, 1);
					Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
					return;
				}
				Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
				return;
			}
			case AIArmyType.SIPHON:
				// Only armies carrying a SIPHON unit look for a node. The node must be unguarded,
				// have no siphon yet, lie within scout range, and not be the current BUILD_SIPHON
				// target of any SIPHON army; the nearest one is taken. Otherwise the case breaks,
				// and the army may be counted as idle this turn.
				if (army.units.Any((WorldUnitData u) => u.template.AITypes.Contains(AIUnitType.SIPHON)))
				{
					List<WorldArmyData> otherSiphon = (from a in Singleton<WorldArmyManager>.Me.GetAIArmiesOfType(AIArmyType.SIPHON, army.faction)
					where a.AIStats.CurrentOrder != null && a.AIStats.CurrentOrder.type == AIArmyOrderType.BUILD_SIPHON
					select a).ToList<WorldArmyData>();
					List<WFNode> nodes = (from n in Singleton<WorldFeaturesManager>.Me.GetFeaturesInRangeOfType<WFNode>(army.Tile, (float)army.faction.AIStats.GetScoutAttackFeaturesRange())
					where n.guardians == null && !otherSiphon.Any((WorldArmyData a) => a.AIStats.CurrentOrder.target == n.tile) && !n.SiphonBuilt
					select n).ToList<WFNode>();
					nodes = (from f in nodes
					orderby WorldTileData.Distance(army.Tile, f.tile, false)
					select f).ToList<WFNode>();
					if (nodes.Count > 0)
					{
						army.AIStats.AddOrder(AIArmyOrderType.BUILD_SIPHON, nodes[0].tile, null, false, true, true, null);
						return;
					}
				}
				break;
			case AIArmyType.SCOUT:
			{
				bool found = false;
				List<WFCity> neutralCities = (from f in Singleton<WorldFeaturesManager>.Me.GetFeaturesInRangeOfType<WFCity>(army.Tile, (float)army.faction.AIStats.GetScoutAttackFeaturesRange())
				where f.CapturedBy.isNeutralCityFaction
				orderby WorldTileData.Distance(army.Tile, f.tile, false)
				select f).ToList<WFCity>();
				if (neutralCities.Count > 0)
				{
					foreach (WFCity city in neutralCities)
					{
						AIAutoBattle cityBattle = new AIAutoBattle(army, city.tile.army, city, false, false, false, true);
						AIAutoBattleResult cityResult;
						if (cityBattle.TestFight(out cityResult, false) && (cityResult.dontCheckJustAttack || army.faction.AIStats.AttackOrNot(cityResult)))
						{
							army.AIStats.AddOrder(AIArmyOrderType.ATTACK_CITY, city.tile, null, false, true, true, null);
							found = true;
							break;
						}
						cityBattle.CollectDeadBodies();
					}
				}
				if (!found)
				{
					// Keeps features the AI may use that are not looted, have no army on their
					// tile, are not cities and are not captured by this faction.
					List<WorldFeature> features = (from f in Singleton<WorldFeaturesManager>.Me.GetFeaturesInRange(army.Tile, (float)army.faction.AIStats.GetScoutAttackFeaturesRange())
					where !f.AIDoesntUseThis && !f.Looted && f.tile.army == null && !f.IsCity && !(f.CapturedBy == army.faction)
					orderby WorldTileData.Distance(army.Tile, f.tile, false)
					select f).ToList<WorldFeature>();
					if (features.Count > 0)
					{
						foreach (WorldFeature feature in features)
						{
							if (feature.guardians != null)
							{
								AIAutoBattle guardiansBattle = new AIAutoBattle(army, feature.guardians, null, false, false, false, false);
								AIAutoBattleResult guardiansResult;
								if (guardiansBattle.TestFight(out guardiansResult, false) && (guardiansResult.dontCheckJustAttack || army.faction.AIStats.AttackOrNot(guardiansResult)))
								{
									army.AIStats.AddOrder(AIArmyOrderType.EXPLORE_FEATURE, feature.tile, null, false, true, true, null);
									found = true;
									break;
								}
								guardiansBattle.CollectDeadBodies();
							}
							else
							{
								army.AIStats.AddOrder(AIArmyOrderType.EXPLORE_FEATURE, feature.tile, null, false, true, true, null);
								found = true;
								break;
							}
						}
					}
				}
				if (!found && army.AIStats.CurrentOrder == null)
				{
					// Picks one of four quadrants around the army: 0 is smaller x and larger y, 1
					// is both larger, 2 is larger x and smaller y, 3 is both smaller. The tile
					// must be standable, not in lastWrongTargets and not yet explored by the
					// faction.
					int direction = UnityEngine.Random.Range(0, 4);
					WorldTileData exploreTarget = null;
					army.UpdateGraphsForMe(false);
					switch (direction)
					{
					case 0:
						exploreTarget = army.Tile.GetNearest((WorldTileData t) => army.CanStandHere(t) && !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x < army.Tile.x && t.y > army.Tile.y);
						break;
					case 1:
						exploreTarget = army.Tile.GetNearest((WorldTileData t) => army.CanStandHere(t) && !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x > army.Tile.x && t.y > army.Tile.y);
						break;
					case 2:
						exploreTarget = army.Tile.GetNearest((WorldTileData t) => army.CanStandHere(t) && !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x > army.Tile.x && t.y < army.Tile.y);
						break;
					case 3:
						exploreTarget = army.Tile.GetNearest((WorldTileData t) => army.CanStandHere(t) && !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x < army.Tile.x && t.y < army.Tile.y);
						break;
					}
					if (exploreTarget != null)
					{
						army.AIStats.AddOrder(AIArmyOrderType.EXPLORE, exploreTarget, null, false, true, false, null);
						// This break leaves the type switch, so after an EXPLORE order the flow
						// reaches the war or peace switch and the final idle check. When no tile
						// is found, the case returns at its end instead and skips the idle count.
						break;
					}
					Logger.Log("Don't know where explore.", WorldGlobal.ai, 1);
				}
				Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
				return;
			}
			case AIArmyType.GARRISON:
			{
				// Uses the own city nearest to the leader's destination, or to the army when the
				// leader has none. STAY_IN_CITY is reissued only when the current order targets
				// another tile, so an army already ordered there keeps its order.
				WorldTileData destTile = army.Tile;
				if (army.leader.AIArmyDest != null)
				{
					destTile = army.leader.AIArmyDest;
				}
				WFCity garrisonCity = Singleton<WorldFeaturesManager>.Me.GetNearestCity(destTile, army.Sorcerer);
				if (garrisonCity != null && (army.AIStats.CurrentOrder == null || (army.AIStats.CurrentOrder != null && army.AIStats.CurrentOrder.Target != garrisonCity.tile)))
				{
					army.AIStats.RemoveOrders();
					army.AIStats.AddOrder(AIArmyOrderType.STAY_IN_CITY, garrisonCity.tile, null, false, true, false, null);
				}
				return;
			}
			}
			// Reached only by sorcerer types with no case in the switch above, or by those that
			// broke out of it.
			if (army.faction.AIStats.AtWar)
			{
				switch (army.AIStats.Type)
				{
				case AIArmyType.FIELD:
				{
					// Candidates are enemy cities with WallLevel -1 and all armies of factions at
					// war. They are merged by tile and sorted by distance, and only the first 10
					// tiles are considered. Among fights that TestFight accepts and AttackOrNot
					// approves, the one with the lowest share of attacker HP lost is chosen.
					List<WFCity> bestCities = (from ec in Singleton<WorldFeaturesManager>.Me.GetFactionsCities(army.Sorcerer.AIStats.GetFactionsAtWar())
					where ec.WallLevel == -1
					select ec).ToList<WFCity>();
					List<WorldArmyData> bestArmies = Singleton<WorldArmyManager>.Me.GetFactionsArmies(army.faction.AIStats.GetFactionsAtWar());
					List<WorldTileData> targetTiles = new List<WorldTileData>();
					targetTiles.AddRange(from ec in bestCities
					select ec.tile);
					targetTiles.AddRange(from en in bestArmies
					select en.Tile);
					float lowestLoss = float.MaxValue;
					WorldArmyData targetArmy = null;
					WorldTileData targetCityTile = null;
					int checkedTargets = 0;
					foreach (WorldTileData targetTile in from t in targetTiles.Distinct<WorldTileData>()
					orderby WorldTileData.Distance(army.Tile, t, false)
					select t)
					{
						if (checkedTargets >= 10)
						{
							break;
						}
						checkedTargets++;
						AIAutoBattle battle = null;
						// A city tile with an army is simulated as a siege that includes the
						// garrison, and a bare army or an empty city gets the matching battle.
						// Other tiles build no battle but still count toward the 10.
						if (targetTile.army != null && targetTile.worldFeature != null && targetTile.worldFeature.IsCity)
						{
							battle = new AIAutoBattle(army, targetTile.army, targetTile.worldFeature as WFCity, false, false, false, true);
						}
						else if (targetTile.army != null)
						{
							battle = new AIAutoBattle(army, targetTile.army, null, false, false, false, false);
						}
						else if (targetTile.worldFeature != null && targetTile.worldFeature.IsCity)
						{
							battle = new AIAutoBattle(army, null, targetTile.worldFeature as WFCity, false, false, false, true);
						}
						if (battle != null)
						{
							AIAutoBattleResult battleResult;
							if (battle.TestFight(out battleResult, false))
							{
								float attackersHPLostPercentage = battleResult.AttackersHPLostPercentage;
								if (attackersHPLostPercentage < lowestLoss && army.Sorcerer.AIStats.AttackOrNot(battleResult))
								{
									lowestLoss = attackersHPLostPercentage;
									// targetArmy and targetCityTile are updated separately. After
									// a better tile without a city wins, targetCityTile still
									// holds the earlier winning city, and below a city tile takes
									// precedence over an army.
									if (targetTile.army != null)
									{
										targetArmy = targetTile.army;
									}
									if (targetTile.worldFeature != null && targetTile.worldFeature.IsCity)
									{
										targetCityTile = targetTile;
									}
								}
							}
							battle.CollectDeadBodies();
						}
					}
					if (targetArmy != null || targetCityTile != null)
					{
						army.AIStats.RemoveOrders();
						if (targetCityTile != null)
						{
							army.AIStats.AddOrder(AIArmyOrderType.ATTACK_CITY, targetCityTile, null, false, false, false, null);
						}
						else
						{
							army.AIStats.AddOrder(AIArmyOrderType.ATTACK_ARMY, null, targetArmy, false, false, false, null);
						}
					}
					else
					{
						// With no enemy worth attacking, the army falls back on the scout rule for
						// neutral cities in range.
						List<WFCity> neutralCities = (from f in Singleton<WorldFeaturesManager>.Me.GetFeaturesInRangeOfType<WFCity>(army.Tile, (float)army.faction.AIStats.GetScoutAttackFeaturesRange())
						where f.CapturedBy.isNeutralCityFaction
						orderby WorldTileData.Distance(army.Tile, f.tile, false)
						select f).ToList<WFCity>();
						bool found = false;
						if (neutralCities.Count > 0)
						{
							foreach (WFCity neutralCity in neutralCities)
							{
								AIAutoBattle cityBattle = new AIAutoBattle(army, neutralCity.tile.army, neutralCity, false, false, false, true);
								AIAutoBattleResult cityResult;
								if (cityBattle.TestFight(out cityResult, false) && (cityResult.dontCheckJustAttack || army.faction.AIStats.AttackOrNot(cityResult)))
								{
									army.AIStats.AddOrder(AIArmyOrderType.ATTACK_CITY, neutralCity.tile, null, false, true, true, null);
									found = true;
									break;
								}
								cityBattle.CollectDeadBodies();
							}
						}
						if (!found)
						{
							Logger.Log("Can't find opponent.", WorldGlobal.ai, 1);
						}
					}
					break;
				}
				case AIArmyType.SIEGE:
				{
					List<WFCity> enemyCities = (from ec in Singleton<WorldFeaturesManager>.Me.GetFactionsCities(army.faction.AIStats.GetFactionsAtWar())
					where ec.WallLevel != -1
					orderby WorldTileData.Distance(ec.tile, army.Tile, false)
					select ec).ToList<WFCity>();
					List<WFCity> enemyAttackedCities = new List<WFCity>();
					foreach (WorldArmyData fieldArmy in from sa in army.faction.armies
					where sa.AIStats.Type == AIArmyType.FIELD || sa.AIStats.Type == AIArmyType.FIELD_PLUS_SIEGE
					select sa)
					{
						if (fieldArmy.AIStats.CurrentOrder != null && fieldArmy.AIStats.CurrentOrder.type == AIArmyOrderType.ATTACK_CITY && fieldArmy.AIStats.CurrentOrder.target.worldFeature.IsCity)
						{
							enemyAttackedCities.Add(fieldArmy.AIStats.CurrentOrder.target.worldFeature as WFCity);
						}
					}
					// Keeps only cities already targeted by FIELD or FIELD_PLUS_SIEGE armies. The
					// loop below then searches for FIELD attackers on the cities left over.
					enemyCities.RemoveAll((WFCity ec) => !enemyAttackedCities.Contains(ec));
					if (enemyCities.Count > 0)
					{
						// The siege army joins the nearest FIELD army already attacking the first
						// remaining city that has such an attacker. The siege army gets a MERGE
						// order to that army's tile, and the attacker is told to WAIT_FOR_MERGE.
						foreach (WFCity enemyCity in enemyCities)
						{
							List<WorldArmyData> attackers = (from ea in army.faction.armies
							where ea.AIStats.Type == AIArmyType.FIELD && ea.AIStats.CurrentOrder != null && ea.AIStats.CurrentOrder.type == AIArmyOrderType.ATTACK_CITY && ea.AIStats.CurrentOrder.target == enemyCity.tile
							orderby WorldTileData.Distance(ea.Tile, army.Tile, false)
							select ea).ToList<WorldArmyData>();
							if (attackers.Count > 0)
							{
								army.AIStats.AddOrder(AIArmyOrderType.MERGE, attackers[0].Tile, attackers[0], false, false, true, null);
								attackers[0].AIStats.AddOrder(AIArmyOrderType.WAIT_FOR_MERGE, attackers[0].Tile, army, false, true, true, null);
								break;
							}
						}
					}
					break;
				}
				case AIArmyType.FIELD_PLUS_SIEGE:
				{
					// Prefers the nearest enemy city whose WallLevel is not -1, then falls back to
					// the nearest enemy city of any kind.
					List<WFCity> enemyCities = (from ec in Singleton<WorldFeaturesManager>.Me.GetFactionsCities(army.faction.AIStats.GetFactionsAtWar())
					where ec.WallLevel != -1
					orderby WorldTileData.Distance(ec.tile, army.Tile, false)
					select ec).ToList<WFCity>();
					if (enemyCities.Count > 0)
					{
						army.AIStats.AddOrder(AIArmyOrderType.ATTACK_CITY, enemyCities[0].tile, null, false, true, true, null);
					}
					else
					{
						enemyCities = (from ec in Singleton<WorldFeaturesManager>.Me.GetFactionsCities(army.faction.AIStats.GetFactionsAtWar())
						orderby WorldTileData.Distance(ec.tile, army.Tile, false)
						select ec).ToList<WFCity>();
						if (enemyCities.Count > 0)
						{
							army.AIStats.AddOrder(AIArmyOrderType.ATTACK_CITY, enemyCities[0].tile, null, false, true, true, null);
						}
						else
						{
							Logger.Log("Can't find city to attack.", WorldGlobal.ai, 1);
						}
					}
					break;
				}
				}
			}
			else
			{
				switch (army.AIStats.Type)
				{
				case AIArmyType.PATROL:
					// Plans again only when the army is idle or busy with PATROL_AROUND,
					// ATTACK_ARMY or NEED_BACKUP, so other orders such as MERGE or EXPLORE_FEATURE
					// are left alone.
					if ((army.AIStats.CurrentOrder != null && (army.AIStats.CurrentOrder.type == AIArmyOrderType.PATROL_AROUND || army.AIStats.CurrentOrder.type == AIArmyOrderType.ATTACK_ARMY || army.AIStats.CurrentOrder.type == AIArmyOrderType.NEED_BACKUP)) || army.AIStats.CurrentOrder == null)
					{
						// inTerritory becomes true as soon as any neutral city, roaming army or
						// feature is in range, even if none of them is worth fighting. It decides
						// below between asking for backup and going back to patrol.
						bool inTerritory = false;
						bool found = false;
						List<WFCity> neutralCities = (from f in Singleton<WorldFeaturesManager>.Me.GetFeaturesInRangeOfType<WFCity>(army.Tile, (float)army.faction.AIStats.GetScoutAttackFeaturesRange())
						where f.CapturedBy.isNeutralCityFaction
						orderby WorldTileData.Distance(army.Tile, f.tile, false)
						select f).ToList<WFCity>();
						if (neutralCities.Count > 0)
						{
							inTerritory = true;
							foreach (WFCity neutralCity in neutralCities)
							{
								AIAutoBattle cityBattle = new AIAutoBattle(army, neutralCity.tile.army, neutralCity, false, false, false, true);
								AIAutoBattleResult cityResult;
								if (cityBattle.TestFight(out cityResult, false) && (cityResult.dontCheckJustAttack || army.faction.AIStats.AttackOrNot(cityResult)))
								{
									army.AIStats.AddOrder(AIArmyOrderType.ATTACK_CITY, neutralCity.tile, null, false, true, true, null);
									found = true;
									break;
								}
								cityBattle.CollectDeadBodies();
							}
						}
						if (!found)
						{
							List<WorldArmyData> armiesWithinRange = Singleton<WorldArmyManager>.Me.GetArmiesWithinRange(army.Tile, (float)army.faction.AIStats.GetPatrolAttackRoamingsRange(), WorldGlobal.roamingsFaction);
							if (armiesWithinRange.Count > 0)
							{
								inTerritory = true;
								// Roaming armies are tried weakest first. The first one whose
								// simulation passes AttackOrNot replaces any existing ATTACK_ARMY
								// order.
								armiesWithinRange = (from a in armiesWithinRange
								orderby a.GetArmyStrength()
								select a).ToList<WorldArmyData>();
								foreach (WorldArmyData roamingArmy in armiesWithinRange)
								{
									AIAutoBattle roamingBattle = new AIAutoBattle(army, roamingArmy, null, false, false, false, false);
									AIAutoBattleResult roamingResult;
									if (roamingBattle.TestFight(out roamingResult, false) && army.faction.AIStats.AttackOrNot(roamingResult))
									{
										army.AIStats.RemoveOrders(AIArmyOrderType.ATTACK_ARMY);
										army.AIStats.AddOrder(AIArmyOrderType.ATTACK_ARMY, null, roamingArmy, false, true, false, null);
										found = true;
										break;
									}
									roamingBattle.CollectDeadBodies();
								}
							}
						}
						if (!found)
						{
							List<WorldFeature> features = (from f in Singleton<WorldFeaturesManager>.Me.GetFeaturesInRange(army.Tile, (float)army.faction.AIStats.GetPatrolAttackFeaturesRange())
							where !f.AIDoesntUseThis && !f.Looted && f.tile.army == null && !f.IsCity && !(f.CapturedBy == army.faction)
							orderby WorldTileData.Distance(army.Tile, f.tile, false)
							select f).ToList<WorldFeature>();
							if (features.Count > 0)
							{
								inTerritory = true;
								foreach (WorldFeature feature in features)
								{
									if (feature.guardians != null)
									{
										AIAutoBattle guardiansBattle = new AIAutoBattle(army, feature.guardians, null, false, false, false, false);
										AIAutoBattleResult guardiansResult;
										if (guardiansBattle.TestFight(out guardiansResult, false) && (guardiansResult.dontCheckJustAttack || army.faction.AIStats.AttackOrNot(guardiansResult)))
										{
											army.AIStats.RemoveOrders();
											army.AIStats.AddOrder(AIArmyOrderType.EXPLORE_FEATURE, feature.tile, null, false, true, true, null);
											found = true;
											break;
										}
										guardiansBattle.CollectDeadBodies();
									}
									else
									{
										army.AIStats.RemoveOrders();
										army.AIStats.AddOrder(AIArmyOrderType.EXPLORE_FEATURE, feature.tile, null, false, true, true, null);
										found = true;
										break;
									}
								}
							}
						}
						// Something is in range but too strong for this army, so it looks for a
						// patrol within a range of 20. It first picks one already flagged
						// NEED_BACKUP, otherwise any other patrol without an ATTACK_ARMY order.
						// With none found, it flags itself NEED_BACKUP and patrols around the
						// nearest own city; otherwise the nearest candidate becomes the backup.
						if (inTerritory && !found)
						{
							if (!army.AIStats.ContainsOrder(AIArmyOrderType.WAIT_FOR_MERGE) && !army.AIStats.ContainsOrder(AIArmyOrderType.MERGE))
							{
								WorldArmyData backupArmy = null;
								List<WorldArmyData> nearbyPatrols = Singleton<WorldArmyManager>.Me.GetAIArmiesWithinRangeOfType(army.Tile, 20f, AIArmyType.PATROL, army.faction);
								List<WorldArmyData> candidates = (from a in nearbyPatrols
								where a != army && a.AIStats.ContainsOrder(AIArmyOrderType.NEED_BACKUP)
								select a).ToList<WorldArmyData>();
								if (candidates.Count == 0)
								{
									candidates = (from a in nearbyPatrols
									where a != army && !a.AIStats.ContainsOrder(AIArmyOrderType.ATTACK_ARMY) && !a.AIStats.ContainsOrder(AIArmyOrderType.ATTACK_ARMY)
									select a).ToList<WorldArmyData>();
								}
								if (candidates.Count == 0)
								{
									if (!army.AIStats.ContainsOrder(AIArmyOrderType.NEED_BACKUP))
									{
										army.AIStats.AddOrder(AIArmyOrderType.NEED_BACKUP, null, army, true, true, false, null);
									}
									if (!army.AIStats.ContainsOrder(AIArmyOrderType.PATROL_AROUND))
									{
										WFCity patrolCity = Singleton<WorldFeaturesManager>.Me.GetNearestCity(army.Tile, army.Sorcerer);
										army.AIStats.AddOrder(AIArmyOrderType.PATROL_AROUND, patrolCity.tile, null, false, false, false, null);
									}
								}
								else
								{
									candidates = (from a in candidates
									orderby WorldTileData.Distance(a.Tile, army.Tile, false)
									select a).ToList<WorldArmyData>();
									backupArmy = candidates[0];
								}
								// The weaker army goes to the stronger one. Example: the backup
								// has strength 30 and this army 50, so the backup MERGEs into this
								// army, which waits on its tile. With equal strengths, this army
								// is the one that moves.
								if (backupArmy != null)
								{
									backupArmy.AIStats.RemoveOrders(AIArmyOrderType.NEED_BACKUP);
									if (backupArmy.GetArmyStrength() < army.GetArmyStrength())
									{
										backupArmy.AIStats.AddOrder(AIArmyOrderType.MERGE, null, army, false, true, true, null);
										army.AIStats.AddOrder(AIArmyOrderType.WAIT_FOR_MERGE, army.Tile, backupArmy, false, true, true, null);
									}
									else
									{
										backupArmy.AIStats.AddOrder(AIArmyOrderType.WAIT_FOR_MERGE, backupArmy.Tile, army, false, true, true, null);
										army.AIStats.AddOrder(AIArmyOrderType.MERGE, null, backupArmy, false, true, true, null);
									}
								}
							}
						}
						else if (!inTerritory && !army.AIStats.ContainsOrder(AIArmyOrderType.PATROL_AROUND))
						{
							WFCity homeCity = Singleton<WorldFeaturesManager>.Me.GetNearestCity(army.Tile, army.Sorcerer);
							army.AIStats.AddOrder(AIArmyOrderType.PATROL_AROUND, homeCity.tile, null, false, false, false, null);
						}
					}
					break;
				case AIArmyType.SIEGE:
				{
					// In peace, a siege army waits at the nearest own city.
					WFCity waitCity = Singleton<WorldFeaturesManager>.Me.GetNearestCity(army.Tile, army.Sorcerer);
					if (waitCity != null)
					{
						army.AIStats.AddOrder(AIArmyOrderType.WAIT, waitCity.tile, null, false, false, false, null);
					}
					break;
				}
				}
			}
		}
		else if (army.faction.isNeutralCityFaction)
		{
			// Armies of the neutral-city faction only consider sorcerer targets on their own
			// plane.
			switch (army.AIStats.Type)
			{
			case AIArmyType.FIELD:
			{
				// Targets are sorcerer cities on this plane without the ADD_WALLS building
				// ability. Unoccupied ones closer than plane.width / 10 are attacked first, for
				// example closer than 10 on a plane of width 100. Tiles in lastWrongTargets are
				// skipped.
				List<WFCity> sorcererCities = (from ec in Singleton<WorldFeaturesManager>.Me.GetFactionsCities(WorldTurnManager.Sorcerers.Cast<WorldFaction>().ToList<WorldFaction>())
				where ec.tile.plane == army.Tile.plane && !ec.GetBuildingAbility(WFCityBuildingAbilityType.ADD_WALLS)
				orderby WorldTileData.Distance(ec.tile, army.Tile, false)
				select ec).ToList<WFCity>();
				List<WFCity> freeCities = (from c in sorcererCities
				where c.tile.army == null && WorldTileData.Distance(c.tile, army.Tile, false) < (float)(army.Tile.plane.width / 10)
				orderby WorldTileData.Distance(c.tile, army.Tile, false)
				select c).ToList<WFCity>();
				freeCities = (from c in freeCities
				where !army.AIStats.lastWrongTargets.Contains(c.tile)
				select c).ToList<WFCity>();
				if (freeCities.Count > 0)
				{
					army.AIStats.RemoveOrders();
					// Returns only when AddOrder reports success. A refused order falls through to
					// the army search below.
					if (army.AIStats.AddOrder(AIArmyOrderType.ATTACK_CITY, freeCities[0].tile, null, false, false, false, null))
					{
						Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
						return;
					}
				}
				// Sorcerer armies on tiles without a world feature within the same limit, nearest
				// first, followed by garrisons of unwalled cities whatever their distance. After
				// lastWrongArmyTargets are removed, the first five are simulated, and the won
				// fight with the lowest attacker HP loss is chosen.
				List<WorldArmyData> targetArmies = (from a in Singleton<WorldArmyManager>.Me.GetFactionsArmies(WorldTurnManager.Sorcerers.Cast<WorldFaction>().ToList<WorldFaction>())
				where a.Tile.plane == army.Tile.plane && a.Tile.worldFeature == null && WorldTileData.Distance(a.Tile, army.Tile, false) < (float)(army.Tile.plane.width / 10)
				orderby WorldTileData.Distance(a.Tile, army.Tile, false)
				select a).ToList<WorldArmyData>();
				targetArmies.AddRange(from c in sorcererCities
				where c.tile.army != null
				select c.tile.army);
				targetArmies = (from e in targetArmies
				where !army.AIStats.lastWrongArmyTargets.Contains(e)
				select e).ToList<WorldArmyData>();
				float lowestLoss = float.MaxValue;
				WorldArmyData bestTarget = null;
				int takeCount = (targetArmies.Count < 5) ? targetArmies.Count : 5;
				List<WorldArmyData> closestArmies = targetArmies.Take(takeCount).ToList<WorldArmyData>();
				foreach (WorldArmyData defender in closestArmies)
				{
					AIAutoBattle battle = new AIAutoBattle(army, defender, null, false, false, false, false);
					AIAutoBattleResult battleResult;
					if (battle.TestFight(out battleResult, false))
					{
						float attackersHPLostPercentage = battleResult.AttackersHPLostPercentage;
						if (attackersHPLostPercentage < lowestLoss && battleResult.attackerWon)
						{
							lowestLoss = attackersHPLostPercentage;
							bestTarget = defender;
						}
					}
					battle.CollectDeadBodies();
				}
				if (bestTarget != null)
				{
					if (army.AIStats.CurrentOrder != null && (army.AIStats.CurrentOrder.type == AIArmyOrderType.ATTACK_ARMY || army.AIStats.CurrentOrder.type == AIArmyOrderType.ATTACK_CITY))
					{
						army.AIStats.RemoveOrders();
					}
					army.AIStats.AddOrder(AIArmyOrderType.ATTACK_ARMY, null, bestTarget, false, false, false, null);
				}
				else
				{
					// With no winnable target the army becomes a SCOUT, and the return skips the
					// idle count.
					army.AIStats.Type = AIArmyType.SCOUT;
					Logger.Log("Can't find proper target.", WorldGlobal.ai, 1);
					Logger.Log("Army change type: " + army.AIStats.Type, WorldGlobal.ai, 1);
					Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
					return;
				}
				break;
			}
			case AIArmyType.GARRISON:
			{
				WFCity garrisonCity = Singleton<WorldFeaturesManager>.Me.GetNearestCity(army.Tile, army.faction);
				if (garrisonCity != null && (army.AIStats.CurrentOrder == null || (army.AIStats.CurrentOrder != null && army.AIStats.CurrentOrder.Target != garrisonCity.tile)))
				{
					army.AIStats.RemoveOrders();
					army.AIStats.AddOrder(AIArmyOrderType.STAY_IN_CITY, garrisonCity.tile, null, false, true, false, null);
				}
				break;
			}
			// Unlike the sorcerer scout, tiles are not filtered by CanStandHere. Reachability is
			// tested afterwards, and an unreachable pick is added to lastWrongTargets so later
			// turns skip it.
			case AIArmyType.SCOUT:
			{
				int direction = UnityEngine.Random.Range(0, 4);
				WorldTileData exploreTarget = null;
				army.UpdateGraphsForMe(false);
				switch (direction)
				{
				case 0:
					exploreTarget = army.Tile.GetNearest((WorldTileData t) => !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x < army.Tile.x && t.y > army.Tile.y);
					break;
				case 1:
					exploreTarget = army.Tile.GetNearest((WorldTileData t) => !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x > army.Tile.x && t.y > army.Tile.y);
					break;
				case 2:
					exploreTarget = army.Tile.GetNearest((WorldTileData t) => !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x > army.Tile.x && t.y < army.Tile.y);
					break;
				case 3:
					exploreTarget = army.Tile.GetNearest((WorldTileData t) => !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x < army.Tile.x && t.y < army.Tile.y);
					break;
				}
				if (exploreTarget != null)
				{
					if (army.CanReachTile(exploreTarget))
					{
						army.AIStats.AddOrder(AIArmyOrderType.EXPLORE, exploreTarget, null, false, true, true, null);
					}
					else
					{
						army.AIStats.lastWrongTargets.Add(exploreTarget);
					}
				}
				else
				{
					Logger.Log("Don't know where explore.", WorldGlobal.ai, 1);
				}
				break;
			}
			case AIArmyType.FIELD_PLUS_SIEGE:
			{
				// Same preference as the sorcerer FIELD_PLUS_SIEGE rule, limited to sorcerer
				// cities on this army's plane.
				List<WFCity> targetCities = (from ec in Singleton<WorldFeaturesManager>.Me.GetFactionsCities(WorldTurnManager.Sorcerers.Cast<WorldFaction>().ToList<WorldFaction>())
				where ec.tile.plane == army.Tile.plane && ec.WallLevel != -1
				orderby WorldTileData.Distance(ec.tile, army.Tile, false)
				select ec).ToList<WFCity>();
				if (targetCities.Count > 0)
				{
					army.AIStats.AddOrder(AIArmyOrderType.ATTACK_CITY, targetCities[0].tile, null, false, true, true, null);
				}
				else
				{
					targetCities = (from ec in Singleton<WorldFeaturesManager>.Me.GetFactionsCities(WorldTurnManager.Sorcerers.Cast<WorldFaction>().ToList<WorldFaction>())
					where ec.tile.plane == army.Tile.plane
					orderby WorldTileData.Distance(ec.tile, army.Tile, false)
					select ec).ToList<WFCity>();
					if (targetCities.Count > 0)
					{
						army.AIStats.AddOrder(AIArmyOrderType.ATTACK_CITY, targetCities[0].tile, null, false, true, true, null);
					}
					else
					{
						Logger.Log("Can't find city to attack.", WorldGlobal.ai, 1);
					}
				}
				break;
			}
			}
		}
		else if (army.faction == WorldGlobal.roamingsFaction)
		{
			switch (army.AIStats.Type)
			{
			case AIArmyType.FIELD:
			{
				// Roamings consider only sorcerer cities on their plane without the ADD_WALLS
				// ability and within a distance of 20. A roll of Random.value below 0.1 ignores
				// cities this turn, which skips both the free-city attack and city garrisons as
				// targets.
				List<WFCity> allifiedCities = (from ec in Singleton<WorldFeaturesManager>.Me.GetFactionsCities(WorldTurnManager.Sorcerers.Cast<WorldFaction>().ToList<WorldFaction>())
				where ec.tile.plane == army.Tile.plane && !ec.GetBuildingAbility(WFCityBuildingAbilityType.ADD_WALLS) && WorldTileData.Distance(ec.tile, army.Tile, false) < 20f
				orderby WorldTileData.Distance(ec.tile, army.Tile, false)
				select ec).ToList<WFCity>();
				List<WFCity> freeCities = (from c in allifiedCities
				where c.tile.army == null
				select c).ToList<WFCity>();
				freeCities = (from c in freeCities
				where !army.AIStats.lastWrongTargets.Contains(c.tile)
				select c).ToList<WFCity>();
				bool ignoreCities = UnityEngine.Random.value < 0.1f;
				if (freeCities.Count > 0 && !ignoreCities)
				{
					army.AIStats.RemoveOrders();
					if (army.AIStats.AddOrder(AIArmyOrderType.ATTACK_CITY, freeCities[0].tile, null, false, false, false, null))
					{
						Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
						return;
					}
				}
				List<WorldArmyData> targetArmies = (from a in Singleton<WorldArmyManager>.Me.GetFactionsArmies(WorldTurnManager.Sorcerers.Cast<WorldFaction>().ToList<WorldFaction>())
				where a.Tile.plane == army.Tile.plane && a.Tile.worldFeature == null
				orderby WorldTileData.Distance(a.Tile, army.Tile, false)
				select a).ToList<WorldArmyData>();
				if (!ignoreCities)
				{
					targetArmies.AddRange(from c in allifiedCities
					where c.tile.army != null
					select c.tile.army);
				}
				targetArmies = (from e in targetArmies
				where !army.AIStats.lastWrongArmyTargets.Contains(e)
				select e).ToList<WorldArmyData>();
				WorldArmyData target = null;
				// The target is a random pick among the first five candidates: open-ground armies
				// nearest first, then city garrisons. No fight is simulated. An existing attack or
				// feature exploration is cleared first.
				int takeCount = (targetArmies.Count < 5) ? targetArmies.Count : 5;
				List<WorldArmyData> closestArmies = targetArmies.Take(takeCount).ToList<WorldArmyData>();
				if (closestArmies.Count > 0)
				{
					target = closestArmies[UnityEngine.Random.Range(0, closestArmies.Count)];
				}
				if (target != null)
				{
					if (army.AIStats.CurrentOrder != null && (army.AIStats.CurrentOrder.type == AIArmyOrderType.ATTACK_ARMY || army.AIStats.CurrentOrder.type == AIArmyOrderType.ATTACK_CITY || army.AIStats.CurrentOrder.type == AIArmyOrderType.EXPLORE_FEATURE))
					{
						army.AIStats.RemoveOrders();
					}
					army.AIStats.AddOrder(AIArmyOrderType.ATTACK_ARMY, null, target, false, false, false, null);
				}
				else
				{
					Logger.Log("Can't find proper target.", WorldGlobal.ai, 1);
				}
				break;
			}
			case AIArmyType.SCOUT:
			{
				// Roaming scouts drop all orders before each new search. The quadrant search and
				// the handling of unreachable tiles match the neutral scout.
				army.AIStats.RemoveOrders();
				int direction = UnityEngine.Random.Range(0, 4);
				WorldTileData exploreTarget = null;
				army.UpdateGraphsForMe(false);
				switch (direction)
				{
				case 0:
					exploreTarget = army.Tile.GetNearest((WorldTileData t) => !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x < army.Tile.x && t.y > army.Tile.y);
					break;
				case 1:
					exploreTarget = army.Tile.GetNearest((WorldTileData t) => !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x > army.Tile.x && t.y > army.Tile.y);
					break;
				case 2:
					exploreTarget = army.Tile.GetNearest((WorldTileData t) => !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x > army.Tile.x && t.y < army.Tile.y);
					break;
				case 3:
					exploreTarget = army.Tile.GetNearest((WorldTileData t) => !army.AIStats.lastWrongTargets.Contains(t) && !t.IsExploredBy(army.faction) && t.x < army.Tile.x && t.y < army.Tile.y);
					break;
				}
				if (exploreTarget != null)
				{
					if (army.CanReachTile(exploreTarget))
					{
						army.AIStats.AddOrder(AIArmyOrderType.EXPLORE, exploreTarget, null, false, true, true, null);
					}
					else
					{
						army.AIStats.lastWrongTargets.Add(exploreTarget);
					}
				}
				else
				{
					Logger.Log("Don't know where explore.", WorldGlobal.ai, 1);
				}
				break;
			}
			}
		}
		// Reached by every case that does not return early. An army still without an order counts
		// one more idle turn for PrepareArmyToSetOrders.
		if (army.AIStats.CurrentOrder == null)
		{
			army.AIStats.turnsWithoutOrder++;
			Logger.Log("Turns without order: " + army.AIStats.turnsWithoutOrder, WorldGlobal.ai, 1);
		}
		Logger.Log("SET ORDERS ENDS.", WorldGlobal.ai, 0);
	}

	/// <summary>
	/// Moves weak armies onto other weak armies of the same type when WorldArmyManager.Transfer
	/// succeeds. Candidates are below AIConstants' average strength and not in a temporary type.
	/// Special roles never move, and a type with fewer than two armies is left alone. Example:
	/// PATROL armies of strength 50, 40 and 30 are all below the cap and all candidates, so 50 is
	/// kept as the target, and 40 and 30 each transfer to its tile.
	/// </summary>
	private void ConsolidateArmies(WorldFaction f)
	{
		float capStrength = AIConstants.Other.GetAvgArmyStrength();
		List<WorldArmyData> listMergeCandidates = (from a in f.armies
		where !a.AIStats.countTurnsWithNewType && a.GetArmyStrength() < capStrength
		orderby a.GetArmyStrength() descending
		select a).ToList<WorldArmyData>();
		foreach (AIArmyType armyType in Enum.GetValues(typeof(AIArmyType)))
		{
			AIArmyType type = armyType;
			if (type == AIArmyType.BUILDERS || type == AIArmyType.CORRUPTERS || type == AIArmyType.GARRISON || type == AIArmyType.LANDING || type == AIArmyType.PURIFIERS || type == AIArmyType.SETTLERS || type == AIArmyType.SIPHON)
			{
				listMergeCandidates.RemoveAll((WorldArmyData a) => a.AIStats.Type == type);
			}
			else if (listMergeCandidates.Any((WorldArmyData a) => a.AIStats.Type == type))
			{
				if ((from a in f.armies
				where a.AIStats.Type == type
				select a).Count<WorldArmyData>() < 2)
				{
					listMergeCandidates.RemoveAll((WorldArmyData a) => a.AIStats.Type == type);
				}
				if ((from a in f.armies
				where a.AIStats.Type == type
				select a).Count<WorldArmyData>() == (from a in listMergeCandidates
				where a.AIStats.Type == type
				select a).Count<WorldArmyData>())
				{
					// When every army of the type is a candidate, one must stay put as a target.
					// Because the list is sorted strongest first, Find returns the strongest one.
					listMergeCandidates.Remove(listMergeCandidates.Find((WorldArmyData a) => a.AIStats.Type == type));
				}
			}
		}
		// The smallest armies move first. OrderBy is stable, so ties keep their strongest-first
		// order.
		listMergeCandidates = (from a in listMergeCandidates
		orderby a.units.Count
		select a).ToList<WorldArmyData>();
		for (int i = 0; i < listMergeCandidates.Count; i++)
		{
			WorldArmyData armyToMerge = listMergeCandidates[i];
			// Targets are same-type armies below the cap that are not candidates themselves,
			// fewest units first. The first successful Transfer ends the search for this army.
			List<WorldArmyData> consolidationTargets = (from ar in f.armies
			where ar.AIStats.Type == armyToMerge.AIStats.Type && ar.GetArmyStrength() < capStrength
			select ar).Except(listMergeCandidates).OrderBy((WorldArmyData ar) => ar.units.Count).ToList<WorldArmyData>();
			foreach (WorldArmyData armyToConsolidate in consolidationTargets)
			{
				if (Singleton<WorldArmyManager>.Me.Transfer(armyToMerge, armyToMerge.faction, armyToConsolidate.Tile, true))
				{
					Debug.Log("move " + armyToMerge + " to " + armyToConsolidate);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Clears setOrdersReady and sets it again only on reaching the end, so any early return keeps
	/// the army out of SetOrders in this pass. On the way it gives the army an AIID, repairs
	/// consistency, merges incomplete groups, runs the idle type swap, aligns a sorcerer army's
	/// PATROL or FIELD type with war state, and finds the leader a destination.
	/// </summary>
	private void PrepareArmyToSetOrders(WorldArmyData army)
	{
		Logger.Log("PREPARE SET ORDERS: " + army, WorldGlobal.ai, 0);
		army.AIStats.setOrdersReady = false;
		// -1 marks an army without an AIID. WorldAI.groupID supplies the next number and is then
		// advanced.
		if (army.AIStats.AIID == -1)
		{
			army.AIStats.AIID = WorldAI.groupID++;
		}
		if (!army.AIStats.ConsistentArmy)
		{
			Logger.Log("Army is not consistent. Trying to change that", WorldGlobal.ai, 1);
			// MakeArmyConsistent can take the army out of the faction, hence the IsStillInFaction
			// check. ManageArmies then filters such armies out.
			army.AIStats.MakeArmyConsistent();
			if (!army.IsStillInFaction)
			{
				Logger.Log("Army is not in faction.", WorldGlobal.ai, 1);
				Logger.Log("PREPARE SET ORDERS ENDS.", WorldGlobal.ai, 0);
				return;
			}
			if (!army.AIStats.ConsistentArmy)
			{
				Logger.Log("Army is still not consistent.", WorldGlobal.ai, 1);
				Logger.Log("PREPARE SET ORDERS ENDS.", WorldGlobal.ai, 0);
				return;
			}
		}
		if (!army.AIStats.CompleteArmy)
		{
			// An incomplete army that holds its group's last unit and has no order is sent to
			// TRY_MERGE at the leader's destination. If it already has an order, preparation
			// carries on. Without that unit, the army waits and gets no order.
			if (army.AIStats.HasLastGroupUnit)
			{
				if (army.AIStats.CurrentOrder == null)
				{
					army.AIStats.AddOrder(AIArmyOrderType.TRY_MERGE, army.leader.AIArmyDest, null, false, true, true, null);
					Logger.Log("PREPARE SET ORDERS ENDS.", WorldGlobal.ai, 0);
					return;
				}
			}
			else
			{
				Logger.Log("Army is not complete and group in single city is still not complete.", WorldGlobal.ai, 1);
				Logger.Log("PREPARE SET ORDERS ENDS.", WorldGlobal.ai, 0);
				return;
			}
		}
		// After more than 3 turns without an order, a FIELD army becomes a SCOUT; other types keep
		// their type but still start the count. turnsWithNewType is raised in this same call, so
		// it reads 1, 2, 3, 4 over four preparations. On the fourth, the original type returns and
		// the orders and both counters are cleared.
		if (army.AIStats.turnsWithoutOrder > 3)
		{
			army.AIStats.turnsWithoutOrder = 0;
			army.AIStats.countTurnsWithNewType = true;
			if (army.AIStats.Type == AIArmyType.FIELD)
			{
				army.AIStats.Type = AIArmyType.SCOUT;
			}
			Logger.Log("Army change type: " + army.AIStats.Type, WorldGlobal.ai, 1);
		}
		if (army.AIStats.countTurnsWithNewType)
		{
			army.AIStats.turnsWithNewType++;
			if (army.AIStats.turnsWithNewType > 3)
			{
				army.AIStats.Type = army.AIStats.originalType;
				army.AIStats.RemoveOrders();
				army.AIStats.countTurnsWithNewType = false;
				army.AIStats.turnsWithNewType = 0;
				army.AIStats.turnsWithoutOrder = 0;
				Logger.Log("Army change type back: " + army.AIStats.Type, WorldGlobal.ai, 1);
			}
		}
		if (army.faction.IsSorcerer)
		{
			// A sorcerer army uses FIELD instead of PATROL at war and PATROL instead of FIELD in
			// peace, with its orders cleared on each switch. A FIELD army already turned SCOUT
			// above is not affected.
			if (army.faction.AIStats.AtWar)
			{
				if (army.AIStats.Type == AIArmyType.PATROL)
				{
					army.AIStats.Type = AIArmyType.FIELD;
					army.AIStats.RemoveOrders();
					Logger.Log("Army change type: " + army.AIStats.Type, WorldGlobal.ai, 1);
				}
			}
			else if (army.AIStats.Type == AIArmyType.FIELD)
			{
				army.AIStats.Type = AIArmyType.PATROL;
				army.AIStats.RemoveOrders();
				Logger.Log("Army change type: " + army.AIStats.Type, WorldGlobal.ai, 1);
			}
			// Asks the production commander for a destination city based on the army type. If it
			// returns null, the leader stays without one, and the CORRUPTERS and PURIFIERS cases
			// in SetOrders read that destination.
			if (army.leader.AIArmyDest == null)
			{
				Logger.Log("Army leader don't have destination. Get new one.", WorldGlobal.ai, 1);
				WFCity destCity = WorldGlobal.ai.productionCommander.PickArmyDest(army.faction, army.AIStats.Type);
				if (destCity != null)
				{
					army.leader.AIArmyDest = destCity.tile;
				}
			}
		}
		army.AIStats.setOrdersReady = true;
		Logger.Log("PREPARE SET ORDERS ENDS.", WorldGlobal.ai, 0);
	}
}
