using System.Collections;
using System.Collections.Generic;

namespace Gamelogic.Grids
{ 
	/// <summary>
	/// The base interface for grid spaces (the points of grids).
	/// </summary>
	/// <seealso cref="Gamelogic.Grids.IGrid"/>
	/// <remarks>
	/// <para>
	/// IGridSpaces are decoupled from the actual data store, so there are two borderline use
	/// cases: <see cref="Gamelogic.Grids.FiniteFacesGrid"/> and PointCollection
	/// </para>
	/// </remarks>
	public interface IGridSpace<TPoint> : IEnumerable, IEnumerable<TPoint> where TPoint : IGridPoint<TPoint>
	{
		/// <summary>
		/// Determines whether this grid space contains the specified point.
		/// </summary>
		/// <param name="point">The point to check.</param>
		/// <returns><code>true</code> if this grid space contains the spcified point; otherwise, <code>false</code>.</returns>
		bool Contains(TPoint point);
	}
}
