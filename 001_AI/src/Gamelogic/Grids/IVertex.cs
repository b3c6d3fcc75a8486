using System.Collections.Generic;

namespace Gamelogic.Grids
{
	/// <summary>
	/// A vertex on a 2D graph is a vertex of the polygons in the 2D cell structure.
	/// </summary>
	///<remarks>
	///Vertices of a graph are usually reversing corners of an (n + 1)-SplicedVectorGrid,
	///as seen in the diagrams below. In RectGrids, all points but those at the corners
	///are reversing.
	///</remarks>
	public interface IVertex<TPoint>
	{
		/// <summary>
		/// Gets the grid faces this vertex belongs to in cyclical order.
		/// </summary>
		/// <returns>An enumeration.</returns>
		IEnumerable<TPoint> GetVertexFaces();
	}
}
