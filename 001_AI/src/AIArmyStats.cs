/*
 * Holds the AI state of one army: its AI type, its AIID group number, a queue of high-level orders
 * and lists of targets whose orders could not be prepared. AddOrder expands each order into a
 * fixed sequence of elemental steps in PrepareElementalOrders, then asks
 * AIArmiesOrdersCommander.SetWaypoints to route it. If routing returns a ship to merge with, the
 * whole queue is replaced by a MERGE order toward that ship. ResolveOrders runs as a Unity
 * coroutine and walks the queue from the first non-skipped order. Setting Type or AIID writes the
 * value onto every current unit, and ConsistentArmy, CompleteArmy and MakeArmyConsistent compare
 * unit AIIDs with the army's own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AIArmyStats
{
	/// <summary>
	/// Read and cleared by the Type setter, so originalType keeps only the first type ever
	/// assigned.
	/// </summary>
	public bool firstType = true; //po pierwszym nadaniu typu bedzie false
	AIArmyType type;
	public AIArmyType typeToChange; //dzieki temu nie ma problemu z podzialem armii w trakcie wykonywania rozkazow - typ moze poczekac na skonczenie podzialu
	public AIArmyType originalType; //typ odziedziczony od miasta
	public List<AIArmyOrder> orders = new List<AIArmyOrder>();
    List<AIArmyOrderHistory> ordersHistory = new List<AIArmyOrderHistory>();
	public WorldArmyData army;

	int aiID;

	public int aIIDToSplit;

    /// <summary>
    /// nie dostal rozkazow w rundzie -> wykonanie resolve'ow
    /// </summary>
    public int turnsWithoutOrder;
	public bool countTurnsWithNewType; //true jesli liczymy, false jak nowy typ juz jest
	public int turnsWithNewType;

    /// <summary>
    /// Filled by AddOrder when preparing an order fails, and emptied by a successful AddOrder or
    /// any Type assignment.
    /// </summary>
    public List<WorldTileData> lastWrongTargets = new List<WorldTileData>();
    public List<WorldArmyData> lastWrongArmyTargets = new List<WorldArmyData>();

	public int lastScoutDir;

    public bool setOrdersReady;

    /// <summary>
    /// owner must not be null, because the Type and AIID setters and every check below dereference
    /// army.units.
    /// </summary>
    public AIArmyStats(WorldArmyData owner)
    {
        army = owner;
    }

	public AIArmyType Type 
	{
		get
		{ 
			return type; 
		}

		// Besides storing the value, this copies it onto every unit and clears both failed-target
		// lists.
		set
		{
			type = value;
			if (firstType)
			{
				originalType = value;
				firstType = false;
			}
			// Only units in the army right now are stamped; units that join later keep their own
			// AIArmyType until Type is set again.
			foreach (WorldUnitData unit in army.units)
				unit.AIArmyType = value;

			lastWrongTargets.Clear();
			lastWrongArmyTargets.Clear ();
		}
	}

    //dzieki temu nie ma problemu z podzialem armii w trakcie wykonywania rozkazow - ID jakie ma mogloby sie zmienic
    public int AIID
    {
        get
        { return aiID; }

        // Pushes the group number down to every current unit, which ConsistentArmy and
        // CompleteArmy later compare against.
        set
        {
            aiID = value;
            foreach (WorldUnitData unit in army.units)
                unit.AIID = aiID;

        }
    }

    /// <summary>
    /// True when every unit carries the same AIID as army.AIStats; an army with no units counts as
    /// consistent.
    /// </summary>
    public bool ConsistentArmy
    {
        get
        {
            if (army.units.Count > 0)
            {
                int AIIDToCheck = army.AIStats.AIID;
                for (int i = 0; i < army.units.Count; i++)
                {
                    if (army.units[i].AIID != AIIDToCheck)
                        return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// False when any unit in another army of the same faction, or any queued unit build in the
    /// faction's cities, shares this army's AIID, so part of the group is elsewhere or not built
    /// yet. An empty army returns true.
    /// </summary>
    public bool CompleteArmy
    {
        get
        {
            if (army.units.Count > 0)
            {
                int AIIDToCheck = army.AIStats.AIID;
                foreach (WorldArmyData otherArmy in army.faction.armies)
                {
                    if (otherArmy == army)
                        continue;

                    for (int i = 0; i < otherArmy.units.Count; i++)
                    {
                        if (otherArmy.units[i].AIID == AIIDToCheck)
                            return false;
                    }
                }
                foreach (WFCity city in army.faction.cities)
                    foreach (WFCityBuildQueueEntry queue in city.buildQueue)
                    {
                        // Queue entries without a unit are ignored even if their AIID matches.
                        if (queue.unit != null)
                            if (queue.AIID == AIIDToCheck)
                                return false;
                    }
            }

            return true;
        }
    }

    public bool HasLastGroupUnit
    {
        get
        {
            if (army.units.Count > 0)
            {

                foreach (WorldUnitData unit in army.units)
                {
                    if (unit.lastGroupUnit == true)
                        return true;
                }
            }

            return false;
        }
    }

	/// <summary>
	/// First order whose skipped flag is false; null when the queue is empty or every order is
	/// skipped. Removing or skipping the head moves it forward, which ResolveOrders relies on.
	/// </summary>
	public AIArmyOrder CurrentOrder
	{
		get
		{
			if (orders != null)
				for (int i = 0; i < orders.Count; i++)
				{
					if (orders[i].skipped == false)
						return orders[i];
				}

			return null;

		}
	}

	/// <summary>
	/// Returns false when both targets are null or routing fails, and records the targets as wrong
	/// in that case. Example: ATTACK_ARMY with target null and an enemy army takes that army's
	/// current tile as target, builds MOVE then ATTACK, and is appended unless addAtBeginning is
	/// true.
	/// </summary>
	public bool AddOrder(AIArmyOrderType orderType, WorldTileData target, WorldArmyData targetArmy, bool skipable, bool addAtBeginning, bool interruptible, WorldTileData start = null)
	{
        if (target == null && targetArmy == null)
        {
            Logger.Log("Target and TargetArmy are null", WorldGlobal.ai);
            return false;
        }

		// The tile is taken once, when the order is added; later movement of targetArmy does not
		// update order.target here.
		if (target == null && targetArmy != null)
			target = targetArmy.Tile;

		AIArmyOrder order = new AIArmyOrder(skipable, interruptible);
		order.target = target;
        order.start = start;
		order.targetArmy = targetArmy;
		order.type = orderType;
		WorldArmyData shipToMerge;
		WorldTileData shipMergePoint;
		if (PrepareElementalOrders(order, out shipToMerge, out shipMergePoint))
		{
            lastWrongTargets.Clear();
            lastWrongArmyTargets.Clear();
			turnsWithoutOrder = 0;

			// When routing names a ship, the order just built is discarded along with all queued
			// orders, and a non-skippable, interruptible MERGE toward the ship at shipMergePoint
			// is added instead. The outer call returns true whatever the nested AddOrder returns.
			if (shipToMerge == null)
			{
				if (addAtBeginning == false)
					orders.Add(order);
				else
					orders.Insert(0, order);

				Logger.Log("Add " + 
                    (skipable ? "skipable " : string.Empty) + 
                    "order " + orderType + (addAtBeginning ? " at the beginning" : string.Empty) + 
                    ", target: " + target + (targetArmy != null ? ", target army: " + targetArmy : string.Empty), WorldGlobal.ai);
			}
			else
			{
				RemoveOrders();

				AddOrder(AIArmyOrderType.MERGE, shipMergePoint, shipToMerge, false, true, true);
			}

			return true;
		}

        // Both targets are recorded on failure, the tile and the army, when present.
        if (target != null)
            lastWrongTargets.Add(target);

        if (targetArmy != null)
            lastWrongArmyTargets.Add(targetArmy);

        Logger.Log("Prepare elemental orders failed", WorldGlobal.ai);
        return false;
	}

	/// <summary>
	/// Empties each order's elemental steps as well as the queue, so any other reference to a
	/// removed order sees no steps left.
	/// </summary>
	public void RemoveOrders()
	{
        foreach (AIArmyOrder order in orders)
        {
            order.elementalOrders.Clear();
        }

        orders.Clear();

        Logger.Log("Clear orders", WorldGlobal.ai);
    }

	/// <summary>
	/// Unlike the overload above, this leaves the removed orders' elemental steps in place.
	/// </summary>
	public void RemoveOrders(AIArmyOrderType type)
	{
		orders.RemoveAll(o => o.type == type);

        Logger.Log("Clear orders of type " + type, WorldGlobal.ai);
	}

	public bool ContainsOrder(AIArmyOrderType type)
	{
		return orders.Any(o => o.type == type);
	}

	/// <summary>
	/// Returns the first order of that type, skipped or not, or null when none exists.
	/// </summary>
	public AIArmyOrder GetOrder(AIArmyOrderType type)
	{
		return orders.Find(o => o.type == type);
	}

	/// <summary>
	/// Each order type maps to a fixed list of elemental steps; a type with no case adds no steps
	/// but is still passed to SetWaypoints, whose result is returned with its two out values.
	/// </summary>
	bool PrepareElementalOrders(AIArmyOrder order, out WorldArmyData ship, out WorldTileData shipMergePoint)
	{
		switch (order.type)
		{
			case AIArmyOrderType.ATTACK_ARMY:

				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.ATTACK, null, order.targetArmy));
				break;
			case AIArmyOrderType.EXPLORE_FEATURE:
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.INTERACT_WITH, order.Target));
				break;
			case AIArmyOrderType.ATTACK_CITY:

				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.ATTACK, order.Target));
				break;
			// With a target army the step merges into that army, otherwise it merges by tile type
			// at the target.
			case AIArmyOrderType.MERGE:

				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.target));

				if (order.targetArmy != null)
					order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MERGE_TO_ARMY, null, order.targetArmy));
				else
					order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MERGE_TO_TILE_TYPE, order.Target));
				break;
			// No MOVE step, so the merge happens where the army stands.
			case AIArmyOrderType.MERGE_HERE:
				if (order.targetArmy != null)
					order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MERGE_TO_ARMY, null, order.targetArmy));
				else
					order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MERGE_TO_TILE_TYPE, order.Target));
				break;
			// Same as MERGE but uses the _ONCE merge variants.
			case AIArmyOrderType.TRY_MERGE:

				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));

				if (order.targetArmy != null)
					order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MERGE_TO_ARMY_ONCE, null, order.targetArmy));
				else
					order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MERGE_TO_TILE_TYPE_ONCE, order.Target));
				break;
			case AIArmyOrderType.WAIT_FOR_MERGE:

				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.WAIT_MERGE, null, order.targetArmy));
				break;
			// Moves to the target, merges once by tile type, then waits there.
			case AIArmyOrderType.STAY_IN_CITY:

				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MERGE_TO_TILE_TYPE_ONCE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.WAIT, order.Target));
				break;
			// Builds four MOVE steps, each with the same Target.
			case AIArmyOrderType.PATROL_AROUND:
				for (int i = 0; i < 4; ++i)
				{
					order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				}
				break;
			case AIArmyOrderType.NEED_BACKUP:
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.WAIT, order.Target));
				break;
			case AIArmyOrderType.EXPLORE:

				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				break;
			case AIArmyOrderType.CORRUPT:

				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.CORRUPT_PURIFY, order.Target));
				break;
			case AIArmyOrderType.FOUND_CITY:
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.FOUND_CITY, order.Target));
				break;
			case AIArmyOrderType.PURIFY:
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.CORRUPT_PURIFY, order.Target));
				break;
			case AIArmyOrderType.SHIP:
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.SPLIT, order.Target));
				break;
			case AIArmyOrderType.WAIT_FOR_LANDING:
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.WAIT, order.Target));
				break;
			case AIArmyOrderType.BUILD_SIPHON:
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.INTERACT_WITH, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.BUILD_SIPHON, order.Target));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.WAIT_SIPHON, order.Target));
				break;
			// The first MOVE goes to order.start, the optional last argument of AddOrder, and the
			// road is then built toward Target.
			case AIArmyOrderType.BUILD_ROAD:
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE, order.start));
				order.elementalOrders.Add(new AIArmyElementalOrder(AIArmyElementalOrderType.MOVE_BUILD_ROAD, order.Target));
				break;		
		}

		return AIArmiesOrdersCommander.SetWaypoints(army, order, out ship, out shipMergePoint);
    }
    /// <summary>
    /// Coroutine that does nothing when the army's units carry mixed AIIDs, since orders are only
    /// resolved for a consistent group.
    /// </summary>
    public IEnumerator ResolveOrders()
    {
        Logger.Log("RESOLVE ORDERS: " + army, WorldGlobal.ai, 0);
        if (ConsistentArmy == false)
        {
            Logger.Log("Army is not consistent.", WorldGlobal.ai);
			Logger.Log("RESOLVE ORDERS ENDS." + army, WorldGlobal.ai, 0);
            yield break;
        }

        if (CurrentOrder == null)
            Logger.Log("There is no orders to resolve.", WorldGlobal.ai);

        while (CurrentOrder != null)
        {
            Logger.Log(CurrentOrder.type + " T: " + CurrentOrder.Target, WorldGlobal.ai);
            // An order whose target is gone is removed without running; continue re-reads
            // CurrentOrder for the next one.
            if (CurrentOrder.Target == null)
            {
                Logger.Log("Target is null. Remove order.", WorldGlobal.ai);
                orders.Remove(CurrentOrder);
                continue;
            }

            // Waits until the order's own coroutine finishes, started on WorldGlobal.me.
            yield return WorldGlobal.me.StartCoroutine(CurrentOrder.ResolveOrder(army));

			// Resolving may empty the queue, for example through RemoveOrders, so CurrentOrder is
			// checked again before use.
			if (CurrentOrder == null)
			{
				Logger.Log("Resolved. Orders was cleared.", WorldGlobal.ai);
				break;
			}

			if (CurrentOrder.resolved)
			{
			    Logger.Log("Resolved. Remove order.", WorldGlobal.ai);
			    orders.Remove(CurrentOrder);
			}
			else
			{
			    // A failed skippable order is marked skipped and the loop moves on; a failed
			    // non-skippable one ends resolution. An order that is neither resolved nor failed
			    // stays current, so the loop runs it again.
			    if (CurrentOrder.failed && CurrentOrder.Skippable)
			    {
			        Logger.Log("Failed. Skip order.", WorldGlobal.ai);
			        CurrentOrder.skipped = true;
			    }
			    else
			    {
			        if (CurrentOrder.failed)
			        {
			            Logger.Log("Failed. Resolve ends.", WorldGlobal.ai);
			            break;
			        }
			    }
			}
        }

        // Skip flags last for one resolve pass only; clearing them lets skipped orders be tried
        // again on the next call.
        foreach (AIArmyOrder order in orders)
        {
            if (order.Skippable && order.skipped)
            {
                order.skipped = false;
            }
        }

        Logger.Log("RESOLVE ORDERS ENDS." + army, WorldGlobal.ai, 0);
    }

    /// <summary>
    /// Groups units whose AIID differs from the army's by that AIID and moves each group out.
    /// Example: army AIID 5 with units 5, 5, 7, 9 gives groups [7] and [9]. A group is split onto
    /// an empty tile or merged into the army already on it; a group with no tile found stays.
    /// </summary>
    public void MakeArmyConsistent()
    {
        List<List<WorldUnitData>> badGroups = new List<List<WorldUnitData>>();
        List<int> badGroupsAIIDs = army.units.Select(u => u.AIID).Distinct().ToList();
        badGroupsAIIDs.Remove(army.AIStats.AIID);

        foreach (int id in badGroupsAIIDs)
        {
            badGroups.Add(army.units.Where(u => u.AIID == id).ToList());
        }

        foreach (List<WorldUnitData> badGroup in badGroups)
        {
            WorldTileData pointToSplit = Singleton<WorldArmyManager>.Me.FindTileToSplit(badGroup);
            if (pointToSplit != null)
            {
            
                if (pointToSplit.army == null)
                {
                    Singleton<WorldArmyManager>.Me.SplitArmy(army, pointToSplit, badGroup, false);
                }
                else
                {
                    Singleton<WorldArmyManager>.Me.MergeArmy(pointToSplit.army, army, badGroup, false);
                }
            }
        }
    }

	/// <summary>
	/// NEED_BACKUP returns 1 and every other type returns 0, including the three listed explicitly.
	/// </summary>
	public static int GetOrderPriority(AIArmyOrderType order)
	{
		switch (order)
		{
			case AIArmyOrderType.ATTACK_ARMY:
			case AIArmyOrderType.EXPLORE_FEATURE:
			case AIArmyOrderType.ATTACK_CITY:

				return 0;

			case AIArmyOrderType.NEED_BACKUP:

				return 1;

			default:

				return 0;
		}
	}

	/// <summary>
	/// Multi-line text with the army, its type, its AIID and the full text of each queued order.
	/// </summary>
	public override string ToString()
	{
		string res = army.ToString() + "\nAT: " + Type.ToString() + "\nAGID: " + AIID.ToString() + "\nOrders:\n";
		foreach (AIArmyOrder order in orders)
		{
			res += order.ToString();
		}

		return res;
	}
	/// <summary>
	/// Same header as ToString, with each order in its short form.
	/// </summary>
	public string ToStringShort()
	{
		string res = army.ToString() + "\nAT: " + Type.ToString() + "\nAGID: " + AIID.ToString() + "\nOrders:\n";
		foreach (AIArmyOrder order in orders)
		{
			res += order.ToStringShort();
		}

		return res;
	}
}
