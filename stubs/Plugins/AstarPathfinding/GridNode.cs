// Stands in for the A* Pathfinding Project's GridNode: a grid cell whose connections are its walkable grid neighbours.
namespace Pathfinding {
	public class GridNode : Node {
		internal GridGraph graph;
		internal int x;
		internal int z;

		/// <summary>
		/// The four straight neighbours, then the four diagonal ones, each at the graph's
		/// neighbourCosts. A diagonal step needs one of the two straight cells beside it walkable,
		/// so it cannot pass between two blocked cells.
		/// </summary>
		internal override void ForEachConnection(System.Action<Node, int> visit) {
			base.ForEachConnection(visit);
			bool[] open = new bool[4];
			for (int i = 0; i < 4; i++) {
				GridNode other = graph.GetNode(x + GridGraph.neighbourXOffsets[i], z + GridGraph.neighbourZOffsets[i]);
				open[i] = other != null && (other.walkable || ignoreWalkable);
				if (other != null) {
					visit(other, graph.NeighbourCost(i));
				}
			}
			for (int i = 4; i < 8; i++) {
				if (!open[i - 4] && !open[(i - 3) % 4]) {
					continue;
				}
				GridNode other = graph.GetNode(x + GridGraph.neighbourXOffsets[i], z + GridGraph.neighbourZOffsets[i]);
				if (other != null) {
					visit(other, graph.NeighbourCost(i));
				}
			}
		}
	}
}
