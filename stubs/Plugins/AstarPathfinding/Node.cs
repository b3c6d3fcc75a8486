// Stands in for the A* Pathfinding Project's Node: a graph node with one-way weighted connections and the last search's results.
namespace Pathfinding {
	public class Node {
		/// <summary>While set, searches and nearest-node look-ups treat every node as walkable.</summary>
		public static bool ignoreWalkable;

		public Int3 position;
		public bool walkable = true;
		/// <summary>Added to the cost of every path that enters this node.</summary>
		public uint penalty;
		public int area;

		/// <summary>Cost of the last search's path from its start to this node, penalties included.</summary>
		public uint g;
		/// <summary>Cost of the connection by which the last search reached this node.</summary>
		public int cost;

		public Node[] connections;
		public int[] connectionCosts;

		internal Node parent;
		internal int searchId;
		internal bool closed;

		/// <summary>
		/// Adds a one-way connection to node; a connection that exists already only gets the new cost.
		/// </summary>
		public virtual void AddConnection(Node node, int cost) {
			if (connections == null) {
				connections = new Node[0];
				connectionCosts = new int[0];
			}
			for (int i = 0; i < connections.Length; i++) {
				if (connections[i] == node) {
					connectionCosts[i] = cost;
					return;
				}
			}
			Node[] newConnections = new Node[connections.Length + 1];
			int[] newCosts = new int[connections.Length + 1];
			for (int i = 0; i < connections.Length; i++) {
				newConnections[i] = connections[i];
				newCosts[i] = connectionCosts != null && i < connectionCosts.Length ? connectionCosts[i] : 0;
			}
			newConnections[connections.Length] = node;
			newCosts[connections.Length] = cost;
			connections = newConnections;
			connectionCosts = newCosts;
		}

		/// <summary>
		/// Walkability and penalties are read when a path is searched, so a plain node has nothing
		/// to recompute here; grid nodes derive their connections from the grid in the same way.
		/// </summary>
		public virtual void UpdateConnections() {
		}

		public virtual void UpdateNeighbourConnections() {
			if (connections == null) {
				return;
			}
			for (int i = 0; i < connections.Length; i++) {
				if (connections[i] != null) {
					connections[i].UpdateConnections();
				}
			}
		}

		/// <summary>Calls visit(neighbour, connection cost) for each outgoing connection.</summary>
		internal virtual void ForEachConnection(System.Action<Node, int> visit) {
			if (connections == null) {
				return;
			}
			for (int i = 0; i < connections.Length; i++) {
				if (connections[i] != null) {
					visit(connections[i], connectionCosts != null && i < connectionCosts.Length ? connectionCosts[i] : 0);
				}
			}
		}
	}
}
