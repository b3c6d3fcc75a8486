// Stands in for the A* Pathfinding Project's AstarPath component: the active pathfinder, its graphs and graph updates.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour {
	public static AstarPath active;

	public AstarData astarData = new AstarData();

	readonly Queue<GraphUpdateObject> graphUpdateQueue = new Queue<GraphUpdateObject>();

	public NavGraph[] graphs {
		get { return astarData.graphs; }
		set { astarData.graphs = value; }
	}

	void Awake() {
		active = this;
	}

	void OnDestroy() {
		if (active == this) {
			active = null;
		}
	}

	/// <summary>Searches the path at once on the active object and calls its callback.</summary>
	public static void StartPath(Path p) {
		p.started = true;
		p.Run(active);
	}

	/// <summary>Returns when p is done; paths are searched when started, so this only checks that it was.</summary>
	public static void WaitForPath(Path p) {
		if (!p.started) {
			throw new System.InvalidOperationException("The path has not been started yet.");
		}
		if (!p.completed) {
			p.Run(active);
		}
	}

	/// <summary>Queues the update; FlushGraphUpdates (or the next frame) applies it.</summary>
	public void UpdateGraphs(GraphUpdateObject ob) {
		graphUpdateQueue.Enqueue(ob);
	}

	public void FlushGraphUpdates() {
		while (graphUpdateQueue.Count > 0) {
			GraphUpdateObject guo = graphUpdateQueue.Dequeue();
			foreach (NavGraph graph in graphs) {
				if (graph != null) {
					graph.UpdateArea(guo);
				}
			}
		}
	}

	void Update() {
		FlushGraphUpdates();
	}

	/// <summary>The node nearest to position, over all graphs, that is walkable (any while Node.ignoreWalkable is set).</summary>
	internal Node GetNearest(Vector3 position) {
		Int3 p = (Int3)position;
		Node best = null;
		long bestDistance = long.MaxValue;
		foreach (NavGraph graph in graphs) {
			if (graph == null || graph.nodes == null) {
				continue;
			}
			foreach (Node node in graph.nodes) {
				if (node == null || (!node.walkable && !Node.ignoreWalkable)) {
					continue;
				}
				long dx = node.position.x - p.x;
				long dy = node.position.y - p.y;
				long dz = node.position.z - p.z;
				long d = dx * dx + dy * dy + dz * dz;
				if (d < bestDistance) {
					bestDistance = d;
					best = node;
				}
			}
		}
		return best;
	}
}
