using System.Collections.Generic;
namespace Gamelogic.Grids
{
	/// <summary>
	/// A <see cref="IVectorGrid{TCell,TPoint,TBasePoint}"/>, with the extra property that all
	/// (half) neighbors are at equal distances from the center.
	/// </summary>
	/// <typeparam name="TCell">The type of the cell.</typeparam>
	/// <typeparam name="TPoint">The type of the grid point.</typeparam>
	/// <typeparam name="TBasePoint">The tyep of the base grid point.</typeparam>
	/// <seealso cref="Gamelogic.Grids.ISplicedVectorGrid{TCell,TPoint,TBasePoint}"/>
	/// <seealso cref="Gamelogic.Grids.EvenGrid{TCell}"/>
	public interface IEvenGrid<TCell, TPoint, TBasePoint>:
		IVectorGrid<TCell, TPoint, TBasePoint>
		where TPoint : ISplicedVectorPoint<TPoint, TBasePoint>
		where TBasePoint : IVectorPoint<TBasePoint>
	{
		/// <summary>
		/// Gets the principle neighbor directions in counterclockwise order,
		/// starting with (1,0).
		/// </summary>
		/// <returns>An enumeration of all n (or n/2) principle neighbors of an n-sided polygon.</returns>
		IEnumerable<TPoint> GetPrincipleNeighborDirections();
	}
}
