// Stands in for the A* Pathfinding Project's GridGraph: width x depth square nodes around a center, 8-connected.
using UnityEngine;

namespace Pathfinding {
	public class GridGraph : NavGraph {
		/// <summary>Neighbour directions: 0-3 straight (down, right, up, left), 4-7 diagonal, beside 0-1, 1-2, 2-3 and 3-0.</summary>
		internal static readonly int[] neighbourXOffsets = { 0, 1, 0, -1, 1, 1, -1, -1 };
		internal static readonly int[] neighbourZOffsets = { -1, 0, 1, 0, -1, 1, 1, -1 };

		public int width;
		public int depth;
		public Vector3 center;
		public GraphCollision collision = new GraphCollision();
		/// <summary>Cost of a step in each neighbour direction; when null, 1000 straight and 1414 diagonal per node size.</summary>
		public int[] neighbourCosts;

		internal float nodeSize = 1f;
		Vector2 unclampedSize;
		GridNode[] grid;
		int gridWidth;
		int gridDepth;

		public void UpdateSizeFromWidthDepth() {
			unclampedSize = new Vector2(width, depth) * nodeSize;
		}

		/// <summary>
		/// Builds the nodes (index z * width + x) from the size set by UpdateSizeFromWidthDepth and
		/// marks unwalkable those that the collision settings find inside an obstacle.
		/// </summary>
		public void Scan() {
			width = Mathf.FloorToInt(unclampedSize.x / nodeSize);
			depth = Mathf.FloorToInt(unclampedSize.y / nodeSize);
			gridWidth = width;
			gridDepth = depth;
			grid = new GridNode[width * depth];
			for (int z = 0; z < depth; z++) {
				for (int x = 0; x < width; x++) {
					GridNode node = new GridNode();
					node.graph = this;
					node.x = x;
					node.z = z;
					node.position = (Int3)NodeWorldPosition(x, z);
					node.walkable = collision.Check((Vector3)node.position);
					grid[z * width + x] = node;
				}
			}
			nodes = grid;
		}

		Vector3 NodeWorldPosition(int x, int z) {
			return center + new Vector3((x + 0.5f - width * 0.5f) * nodeSize, 0f, (z + 0.5f - depth * 0.5f) * nodeSize);
		}

		internal GridNode GetNode(int x, int z) {
			if (grid == null || x < 0 || z < 0 || x >= gridWidth || z >= gridDepth) {
				return null;
			}
			return grid[z * gridWidth + x];
		}

		internal int NeighbourCost(int direction) {
			if (neighbourCosts != null && direction < neighbourCosts.Length) {
				return neighbourCosts[direction];
			}
			return Mathf.RoundToInt((direction < 4 ? 1f : 1.41421356f) * nodeSize * Int3.Precision);
		}

		/// <summary>
		/// Nodes whose cell lies in the bounds are checked against the collision settings again
		/// (updatePhysics), then get the update's own changes.
		/// </summary>
		internal override void UpdateArea(GraphUpdateObject guo) {
			if (grid == null) {
				return;
			}
			Bounds b = guo.bounds;
			float half = nodeSize * 0.5f;
			foreach (GridNode node in grid) {
				Vector3 p = (Vector3)node.position;
				if (p.x + half < b.min.x || p.x - half > b.max.x || p.z + half < b.min.z || p.z - half > b.max.z) {
					continue;
				}
				if (guo.updatePhysics) {
					node.walkable = collision.Check(p);
				}
				guo.Apply(node);
			}
		}
	}
}
