// Stands in for the A* Pathfinding Project's ABPath: the cheapest path between the nodes nearest to two points.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
	public class ABPath : Path {
		static int lastSearchId;

		/// <summary>The points asked for.</summary>
		internal Vector3 originalStartPoint;
		public Vector3 originalEndPoint;
		/// <summary>The position of the node the path ends at (the point asked for until the search has run).</summary>
		public Vector3 endPoint;
		public Node startNode;
		public Node endNode;

		public ABPath(Vector3 start, Vector3 end, OnPathDelegate callbackDelegate = null) {
			originalStartPoint = start;
			originalEndPoint = end;
			endPoint = end;
			callback = callbackDelegate;
		}

		/// <summary>
		/// The start and end are the walkable nodes nearest to the two points (any nodes while
		/// Node.ignoreWalkable is set). The search is Dijkstra's: a step into a node costs the
		/// connection's cost plus the node's penalty, and the start node's penalty opens the sum,
		/// so each node's g is its cost from the start. Ties keep the first found.
		/// </summary>
		internal override void Search(AstarPath astar) {
			path.Clear();
			vectorPath.Clear();
			if (astar == null) {
				LogError("No AstarPath object is active.");
				return;
			}
			startNode = astar.GetNearest(originalStartPoint);
			endNode = astar.GetNearest(originalEndPoint);
			if (startNode == null) {
				LogError("Couldn't find a close node to the start point.");
			}
			if (endNode == null) {
				LogError("Couldn't find a close node to the end point.");
			}
			if (error) {
				return;
			}
			endPoint = (Vector3)endNode.position;

			int id = ++lastSearchId;
			long order = 0;
			PriorityQueue<Node, (long, long)> open = new PriorityQueue<Node, (long, long)>();
			Visit(startNode, id, null, 0, startNode.penalty);
			open.Enqueue(startNode, (startNode.penalty, order++));
			bool found = false;
			while (open.TryDequeue(out Node current, out (long g, long order) key)) {
				if (current.closed || key.g != current.g) {
					continue;
				}
				current.closed = true;
				if (current == endNode) {
					found = true;
					break;
				}
				current.ForEachConnection((other, connectionCost) => {
					if (!other.walkable && !Node.ignoreWalkable) {
						return;
					}
					long g = current.g + (long)connectionCost + other.penalty;
					if (other.searchId != id) {
						Visit(other, id, current, connectionCost, g);
					} else if (!other.closed && g < other.g) {
						Visit(other, id, current, connectionCost, g);
					} else {
						return;
					}
					open.Enqueue(other, (g, order++));
				});
			}
			if (!found) {
				LogError("There is no valid path to the target.");
				return;
			}
			for (Node n = endNode; n != null; n = n.parent) {
				path.Add(n);
			}
			path.Reverse();
			foreach (Node n in path) {
				vectorPath.Add((Vector3)n.position);
			}
		}

		static void Visit(Node node, int id, Node parent, int connectionCost, long g) {
			node.searchId = id;
			node.closed = false;
			node.parent = parent;
			node.cost = connectionCost;
			node.g = (uint)g;
		}
	}
}
