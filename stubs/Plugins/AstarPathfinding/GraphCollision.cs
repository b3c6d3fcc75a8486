// Stands in for the A* Pathfinding Project's GraphCollision: the physics test that marks grid nodes under obstacles unwalkable.
using UnityEngine;

namespace Pathfinding {
	public class GraphCollision {
		/// <summary>Height of the upright shape tested on each node.</summary>
		internal float height = 2f;
		public float diameter = 1f;
		public LayerMask mask;
		public bool collisionCheck = true;
		/// <summary>Kept as set; the nodes stand at the graph center's height.</summary>
		public bool heightCheck = true;

		/// <summary>
		/// True when no collider on the mask's layers crosses the upright line from position to
		/// height above it (the axis of the capsule the library tests; the engine's physics
		/// tests rays only, so the capsule's width is not counted).
		/// </summary>
		internal bool Check(Vector3 position) {
			if (!collisionCheck) {
				return true;
			}
			return !Physics.Raycast(position, Vector3.up, height, mask);
		}
	}
}
