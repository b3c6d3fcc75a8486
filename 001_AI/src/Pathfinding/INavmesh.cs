/*
 * Navmesh interface exposing a settable Int3 vertex array and a BBTree.
 */
using UnityEngine;

namespace Pathfinding {
	public interface INavmesh {
		Int3[] vertices {get;set;}
		BBTree bbTree {get;set;}
	}
}
