// Stands in for the A* Pathfinding Project's NavGraph: the base of the graphs, holding their nodes.
using UnityEngine;

namespace Pathfinding {
	public abstract class NavGraph {
		public string name;
		public bool drawGizmos = true;
		public Node[] nodes;

		/// <summary>Returns number new nodes of this graph's kind; the caller stores them in nodes.</summary>
		public virtual Node[] CreateNodes(int number) {
			Node[] created = new Node[number];
			for (int i = 0; i < number; i++) {
				created[i] = new Node();
			}
			return created;
		}

		/// <summary>Applies a graph update to the nodes it covers.</summary>
		internal virtual void UpdateArea(GraphUpdateObject guo) {
			if (nodes == null) {
				return;
			}
			foreach (Node node in nodes) {
				if (node != null && guo.bounds.Contains((Vector3)node.position)) {
					guo.Apply(node);
				}
			}
		}
	}
}
