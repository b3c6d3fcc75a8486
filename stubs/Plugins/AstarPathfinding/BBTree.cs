// Stands in for the A* Pathfinding Project's BBTree (a navmesh's bounding-box tree); nothing of it is called.
namespace Pathfinding {
	public class BBTree {
	}
}
