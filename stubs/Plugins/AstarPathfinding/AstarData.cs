// Stands in for the A* Pathfinding Project's AstarData: the graphs an AstarPath object searches.
using System;

namespace Pathfinding {
	public class AstarData {
		/// <summary>The scene's AstarPath object holds one graph slot, which the code fills with the graph in use.</summary>
		public NavGraph[] graphs = new NavGraph[1];

		/// <summary>Makes a new graph of the given type; it is searched once put into graphs.</summary>
		public NavGraph CreateGraph(Type type) {
			return (NavGraph)Activator.CreateInstance(type);
		}
	}
}
