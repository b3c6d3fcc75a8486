// Stands in for the A* Pathfinding Project's GraphUpdateObject: a change to the nodes inside some bounds.
using UnityEngine;

namespace Pathfinding {
	public class GraphUpdateObject {
		internal Bounds bounds;
		/// <summary>Recheck the covered nodes against the graph's collision settings.</summary>
		internal bool updatePhysics = true;
		/// <summary>Set the covered nodes' walkability to setWalkability.</summary>
		public bool modifyWalkability;
		internal bool setWalkability;

		public GraphUpdateObject(Bounds b) {
			bounds = b;
		}

		internal void Apply(Node node) {
			if (modifyWalkability) {
				node.walkable = setWalkability;
			}
		}
	}
}
