using System.Collections;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	/// <summary>
	/// The base interface for all non-generic IGrids.
	/// </summary>
	public interface IGrid<TPoint> : IEnumerable, IGridSpace<TPoint> where TPoint : IGridPoint<TPoint>
	{
		/// <summary>
		/// Gets or sets an object at a given grid point. An get operations should be thread safe
		/// if no set operations are preformed.
		/// </summary>
		/// <param name="point">The point to index into.</param>
		/// <value>The value at <c>point</c>.</value>
		/// <exception cref="System.ArgumentException">if <c>point</c> is not in the grid.</exception>
		/// <exception cref="System.InvalidOperationException">if <c>value</c> is not of the required type.</exception>
		object this[TPoint point] {get; set;}

		/// <summary>
		/// Gets all neighbors of a given point.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <returns>All neighbors of <c>point</c>.</returns>
		/// <remarks>
		/// Note that due to wrapping, there may be duplicates. 
		/// </remarks>
		/// <exception cref="System.ArgumentException">if <c>point</c> is not in the grid.</exception>
		IEnumerable<TPoint> GetAllNeighbors(TPoint point);

		/// <summary>
		///Creates a grid (of all <c>null</c> values) with an equal structure to this grid but with
		///a different cell type.
		/// </summary>
		///<typeparam name="TNewCell">The cell new type.</typeparam>
		/// <returns>A clone of this grid structure.</returns>
		IGrid<TNewCell, TPoint> CloneStructure<TNewCell>();

		/// <summary>
		/// The parameter n is passed straight through, and its meaning is up to the implementer.
		/// </summary>
		IEnumerable<TPoint> GetLargeSet(int n);

		/// <summary>
		/// These are the points as the grid stores them.
		/// </summary>
		IEnumerable<TPoint> GetStoragePoints();

		/// <summary>
		/// Gets a non-generic <see cref="System.Collections.IEnumerable"/> enumeration of the values in this grid. 
		/// </summary>
		IEnumerable Values { get; }
	}

	/// <summary>
	/// This typed view redeclares the indexer and Values from IGrid&lt;TPoint&gt;. An implementer
	/// must make both views read and write the same cells.
	/// </summary>
	public interface IGrid<TCell, TPoint> : IEnumerable, IGrid<TPoint>, IGridSpace<TPoint> where TPoint : IGridPoint<TPoint>
	{
		/// <summary>
		/// This hides the object-typed indexer. Here the stored value must be a TCell.
		/// </summary>
		TCell this[TPoint point] {get; set;}

		/// <summary>
		/// This hides the non-generic Values and gives the same cells typed as TCell.
		/// </summary>
		IEnumerable<TCell> Values {get;}
	}
}
