using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;

/// <summary>
/// Pathfinding node for the gateways.
/// </summary>
public class GatewayNode : Node
{
    /// <summary>
    /// Tiles one side of the gateway.
    /// </summary>
    public WorldTileData aSide;
    /// <summary>
    /// Tiles on the other side of the gateway.
    /// </summary>
    public WorldTileData bSide;
    /// <summary>
    /// A list of destinations on <see cref="aSide"/>.
    /// </summary>
    public List<GatewayNode> aSideConnections;
    /// <summary>
    /// A list of destinations on <see cref="bSide"/>.
    /// </summary>
    public List<GatewayNode> bSideConnections;
    /// <summary>
    /// A list of destinations made on gateway generation, on two planes being connected.
    /// </summary>
    public List<GatewayNode> endPointConnections = new List<GatewayNode>();

    /// <summary>
    /// How many connections are there.
    /// </summary>
    public int ConnectionsCount
    {
        get
        {
            // Each null list counts as zero.
            return (aSideConnections != null ? aSideConnections.Count : 0) +
                    (bSideConnections != null ? bSideConnections.Count : 0) +
                      (endPointConnections != null ? endPointConnections.Count : 0);
        }
    }

    /// <summary>
    /// Removes all plane connections.
    /// </summary>
    public void ClearEndPointConnections()
    {
        // This assumes the endpoint connections were added last, so they are the tail of
        // connections and connectionCosts. Only that tail is trimmed.
        if (endPointConnections != null && endPointConnections.Count > 0)
        {
            if (connections != null)
            {
                connections = connections.Take(connections.Length - endPointConnections.Count).ToArray();
                connectionCosts = connectionCosts.Take(connectionCosts.Length - endPointConnections.Count).ToArray();
            }

            endPointConnections.Clear();
        }
    }

    /// <summary>
    /// Calculates node connections.
    /// </summary>
    public void SetNodeConnections(WorldArmyData army)
    {
        // The connections are rebuilt from nothing for the given army, and the order is aSide,
        // then bSide, then endpoints. ClearEndPointConnections relies on endpoints being last.
        connections = null;
        connectionCosts = null;

        int n = 0;
        if (aSideConnections != null)
        {
            foreach (GatewayNode other in aSideConnections)
            {
                int cost;
                // The target tile on the other node is whichever of its sides lies on the same
                // plane as this side. If neither side matches, bSide is used.
                if (GetTraverseCost(aSide, other.aSide.plane == aSide.plane ? other.aSide : other.bSide, army, out cost))
                {
                    AddConnection(other, cost);
                }

                n++;
            }
        }
        if (bSideConnections != null)
        {
            foreach (GatewayNode other in bSideConnections)
            {
                int cost;
                if (GetTraverseCost(bSide, other.aSide.plane == bSide.plane ? other.aSide : other.bSide, army, out cost))
                {
                    AddConnection(other, cost);
                }

                n++;
            }
        }
        if (endPointConnections != null)
        {
            foreach (GatewayNode other in endPointConnections)
            {
                int cost;
                bool success = false;
                // A node without bSide links only through aSide. Otherwise the side on the other
                // node's aSide plane is used, and the target is always other.aSide.
                if (bSide == null)
                {
                    success = GetTraverseCost(aSide, aSide.plane == other.aSide.plane ? other.aSide : other.bSide, army, out cost);
                }
                else
                {
                    success = GetTraverseCost(aSide.plane == other.aSide.plane ? aSide : bSide, other.aSide, army, out cost);
                }

                if (success)
                {
                    AddConnection(other, cost);
                }

                n++;
            }
        }
    }

    /// <summary>
    /// Calculates the cost of moving between two tiles.
    /// </summary>
    public bool GetTraverseCost(WorldTileData a, WorldTileData b, WorldArmyData army, out int cost)
    {
        // The cost is the tile distance in thousandths, as used for movement. Example: a distance
        // of 3.7 gives 3700. It always succeeds.
        cost = (int)(WorldTileData.Distance(a, b) * 1000);
        return true;
    }
}
