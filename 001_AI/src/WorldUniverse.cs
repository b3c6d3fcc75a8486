using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;

/// <summary>
/// All planes of the world, the scene objects that show the on-screen patches and tiles, and the
/// graph of gateways that joins the planes.
/// </summary>
public static class WorldUniverse
{
	public static List<WorldPlaneData> planes = new List<WorldPlaneData>();

	// Scene objects of the patch window on screen, and their tiles by window coordinates.
	public static WorldPatch[,] patchesGO;
	public static WorldTile[,] tilesGO;

	/// <summary>
	/// One node per pair of joined gateways.
	/// </summary>
	public static List<GatewayNode> planeNodes;
	public static PointGraph planesGraph;
	/// <summary>
	/// The start and end of the last cross-plane search.
	/// </summary>
	public static GatewayNode currentEntry;
	public static GatewayNode currentExit;

	public static int planesCount
	{
		get
		{
			return planes.Count;
		}
	}

	public static void AddPlane(WorldPlaneData plane)
	{
		if (!planes.Contains(plane))
		{
			planes.Add(plane);
		}
	}

	/// <summary>
	/// Makes one node per pair of joined gateways and links every node to the other nodes that
	/// have a side on the same plane as one of its sides.
	/// </summary>
	public static void CreatePlanesGraph()
	{
		planeNodes = new List<GatewayNode>();
		currentEntry = null;
		currentExit = null;

		HashSet<WorldFeature> done = new HashSet<WorldFeature>();
		foreach (WorldPlaneData plane in planes)
		{
			if (plane.tiles == null)
			{
				continue;
			}
			foreach (WorldTileData tile in plane.tiles)
			{
				WFGateway gateway = tile.worldFeature as WFGateway;
				if (gateway == null || done.Contains(gateway))
				{
					continue;
				}
				WorldFeature other = gateway.connectedWorldFeature;
				if (other == null || other.tile == null)
				{
					continue;
				}
				done.Add(gateway);
				done.Add(other);

				GatewayNode node = new GatewayNode();
				node.aSide = tile;
				node.bSide = other.tile;
				node.position = new Int3(tile.x * 1000, 0, tile.y * 1000);
				node.walkable = true;
				planeNodes.Add(node);
			}
		}

		foreach (GatewayNode node in planeNodes)
		{
			node.aSideConnections = planeNodes.Where(n => n != node && HasSideOn(n, node.aSide.plane)).ToList();
			node.bSideConnections = planeNodes.Where(n => n != node && HasSideOn(n, node.bSide.plane)).ToList();
		}

		planesGraph = new PointGraph();
		planesGraph.name = "Planes Graph";
		planesGraph.nodes = planeNodes.Cast<Node>().ToArray();
	}

	private static bool HasSideOn(GatewayNode node, WorldPlaneData plane)
	{
		return node.aSide.plane == plane || (node.bSide != null && node.bSide.plane == plane);
	}

	private static bool IsBlocked(GatewayNode node)
	{
		WFGateway a = node.aSide.worldFeature as WFGateway;
		WFGateway b = node.bSide != null ? node.bSide.worldFeature as WFGateway : null;
		return (a != null && a.blocked) || (b != null && b.blocked);
	}

	/// <summary>
	/// The cheapest way from start to target through gateways: start, then for every gateway used
	/// the tile to enter it and the tile it leads to, then target. crossPlane tells whether a
	/// gateway is used. Null when no way exists. Costs are walking distances, as the army would pay
	/// them (see GatewayNode).
	/// </summary>
	public static List<WorldTileData> FindCrossPlanePath(WorldTileData start, WorldTileData target, WorldArmyData army, out bool crossPlane)
	{
		crossPlane = false;
		if (start == null || target == null)
		{
			return null;
		}
		if (planeNodes == null)
		{
			CreatePlanesGraph();
		}

		currentEntry = new GatewayNode();
		currentEntry.aSide = start;
		currentExit = new GatewayNode();
		currentExit.aSide = target;

		List<GatewayNode> usable = planeNodes.Where(n => !IsBlocked(n)).ToList();

		// The two ends join the graph through endpoint links, which are always the last
		// connections of a node and are trimmed again below.
		foreach (GatewayNode node in usable)
		{
			if (HasSideOn(node, start.plane))
			{
				currentEntry.endPointConnections.Add(node);
			}
		}
		if (start.plane == target.plane)
		{
			currentEntry.endPointConnections.Add(currentExit);
		}

		List<GatewayNode> all = new List<GatewayNode>(usable);
		all.Add(currentEntry);
		all.Add(currentExit);

		foreach (GatewayNode node in usable)
		{
			node.endPointConnections.Clear();
			if (HasSideOn(node, target.plane))
			{
				node.endPointConnections.Add(currentExit);
			}
			node.SetNodeConnections(army);
		}
		currentEntry.SetNodeConnections(army);

		List<Node> nodePath = Search(all, currentEntry, currentExit);

		foreach (GatewayNode node in usable)
		{
			node.ClearEndPointConnections();
		}

		if (nodePath == null)
		{
			return null;
		}

		crossPlane = nodePath.Count > 2;

		ABPath p = new ABPath(start.Position, target.Position, null);
		p.path = nodePath;
		return ABPathUtils.GetGatewaysPath(p, start);
	}

	/// <summary>
	/// Cheapest path from one node to another over the nodes' connections (Dijkstra).
	/// </summary>
	private static List<Node> Search(List<GatewayNode> nodes, GatewayNode from, GatewayNode to)
	{
		Dictionary<Node, long> cost = new Dictionary<Node, long>();
		Dictionary<Node, Node> previous = new Dictionary<Node, Node>();
		HashSet<Node> closed = new HashSet<Node>();
		HashSet<Node> known = new HashSet<Node>(nodes.Cast<Node>());
		cost[from] = 0;

		while (true)
		{
			Node current = null;
			long best = long.MaxValue;
			foreach (KeyValuePair<Node, long> entry in cost)
			{
				if (!closed.Contains(entry.Key) && entry.Value < best)
				{
					best = entry.Value;
					current = entry.Key;
				}
			}
			if (current == null)
			{
				return null;
			}
			if (current == to)
			{
				break;
			}
			closed.Add(current);

			if (current.connections == null)
			{
				continue;
			}
			for (int i = 0; i < current.connections.Length; i++)
			{
				Node next = current.connections[i];
				if (next == null || !known.Contains(next) || closed.Contains(next))
				{
					continue;
				}
				long step = current.connectionCosts != null && i < current.connectionCosts.Length ? current.connectionCosts[i] : 0;
				long total = best + step;
				long old;
				if (!cost.TryGetValue(next, out old) || total < old)
				{
					cost[next] = total;
					previous[next] = current;
				}
			}
		}

		List<Node> path = new List<Node>();
		Node n = to;
		path.Add(n);
		while (previous.ContainsKey(n))
		{
			n = previous[n];
			path.Add(n);
		}
		path.Reverse();
		return path;
	}
}
