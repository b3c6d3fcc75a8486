using System.Collections.Generic;

namespace Gamelogic.Grids
{
	// @cond GAMELOGIC_INTERNAL

	/// <summary>
	/// An Edge is a dual 2D cell of a vertex - it is the cell in a graph that smoothly connects to the topological
	/// faces of a 2D cell.
	/// </summary>
	/// <see cref="Gamelogic.Grids.RectGrid.VertexGrid"/>.
	public interface IEdge<TPoint>
	{
		/// <summary>
		/// Gets the grid faces that make up this edge in cyclical order.
		/// </summary>
		/// <returns>An enumeration.</returns>
		IEnumerable<TPoint> GetEdgeFaces();
	}

	// @endcond
}
