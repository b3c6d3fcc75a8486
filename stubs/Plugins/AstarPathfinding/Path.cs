// Stands in for the A* Pathfinding Project's Path: a search request and its result (nodes, points, error).
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
	public abstract class Path {
		/// <summary>The nodes from start to end; empty when the search failed.</summary>
		public List<Node> path = new List<Node>();
		/// <summary>The positions of the nodes in path.</summary>
		public List<Vector3> vectorPath = new List<Vector3>();
		public bool error;
		public string errorLog = "";
		internal OnPathDelegate callback;

		internal bool started;
		internal bool completed;

		/// <summary>Runs the search over the active graphs, fills the result, then calls callback.</summary>
		internal void Run(AstarPath astar) {
			error = false;
			errorLog = "";
			Search(astar);
			completed = true;
			if (callback != null) {
				callback(this);
			}
		}

		internal abstract void Search(AstarPath astar);

		protected void LogError(string message) {
			error = true;
			errorLog += message;
		}
	}
}
