using System.Collections.Generic;

namespace Gamelogic.Grids
{
	/// <summary>
	/// A spliced grid whose base points coincide with its main points (the 0,0 vectors, when projected).
	/// </summary>
	/// <seealso cref="SplicedVectorGrid{TCell,TPoint,TBasePoint}"/>
	/// <typeparam name="TCell">The type of a cell.</typeparam>
	/// <typeparam name="TPoint">The type of a spliced point.</typeparam>
	/// <typeparam name="TBasePoint">The base point type of this grid (the grid which this point splices out of.</typeparam>
	public interface IVectorGrid<TCell, TPoint, TBasePoint>: IGrid<TCell, TPoint>
		where TPoint : ISplicedVectorPoint<TPoint, TBasePoint>
		where TBasePoint : IVectorPoint<TBasePoint>
	{
		/// <summary>
		/// Gets the neighbor directions that differ from the base grid for a given cell index.
		/// </summary>
		/// <param name="cellIndex">The cell index.</param>
		/// <returns>The extra neighbor directions from this grid for a given cell index.</returns>
		IEnumerable<TPoint> GetNeighborDirections(int cellIndex);
	}
}
