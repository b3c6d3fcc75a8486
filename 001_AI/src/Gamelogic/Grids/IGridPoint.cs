using System;

namespace Gamelogic.Grids
{
	/// <summary>
	/// A point on a grid.
	/// </summary>
	/// <typeparam name="TPoint">The type of the implementing point.</typeparam>
	public interface IGridPoint<TPoint>
	: IGridPoint, IEquatable<TPoint> where TPoint : IGridPoint<TPoint>
	{
		/// <summary>
		/// Returns the distance from this instance to <paramref>other</paramref>.
		/// </summary>
		/// <param name="other">The point to calculate the distance to.</param>
		/// <returns>
		/// The distance from this instance to <paramref>other</paramref>.
		/// </returns>
		int DistanceFrom(TPoint other);
	}
}
