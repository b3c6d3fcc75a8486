/*
 * Converts between grid points and 3D positions; To2D gives a 2D map.
 */
using UnityEngine;

namespace Gamelogic.Grids
{
	public interface IMap3D<TPoint> where TPoint : IGridPoint<TPoint>
	{
		Vector3 this[TPoint point] {get;}
		TPoint this[Vector3 point] {get;}

		IMap<TPoint> To2D();
	}

}
