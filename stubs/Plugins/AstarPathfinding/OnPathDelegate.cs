// Stands in for the A* Pathfinding Project's OnPathDelegate: the callback told when a path is done.
namespace Pathfinding {
	public delegate void OnPathDelegate(Path p);
}
