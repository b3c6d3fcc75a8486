// Stands in for Gamelogic Grids' IMap<TPoint>: converts between grid points and 2D world positions.
using UnityEngine;

namespace Gamelogic.Grids
{
	public interface IMap<TPoint> where TPoint : IGridPoint<TPoint>
	{
		/// <summary>The world position of the point's cell center.</summary>
		Vector2 this[TPoint point] { get; }

		/// <summary>The point whose cell holds the world position.</summary>
		TPoint this[Vector2 worldPoint] { get; }

		/// <summary>This map laid in the XY plane of 3D space.</summary>
		IMap3D<TPoint> To3DXY();
	}
}
