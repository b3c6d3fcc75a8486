// Stands in for the A* Pathfinding Project's PointGraph: free nodes joined by the connections the code adds.
namespace Pathfinding {
	public class PointGraph : NavGraph {
	}
}
