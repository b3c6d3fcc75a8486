// Stands in for the Gamelogic Grids map that To3DXY returns: a 2D map laid in the XY plane (z = 0).
using UnityEngine;

namespace Gamelogic.Grids
{
	internal class Map3DXY<TPoint> : IMap3D<TPoint> where TPoint : IGridPoint<TPoint>
	{
		private readonly IMap<TPoint> map2D;

		public Map3DXY(IMap<TPoint> map2D)
		{
			this.map2D = map2D;
		}

		public Vector3 this[TPoint point]
		{
			get
			{
				Vector2 p = map2D[point];
				return new Vector3(p.x, p.y, 0);
			}
		}

		public TPoint this[Vector3 worldPoint]
		{
			get { return map2D[new Vector2(worldPoint.x, worldPoint.y)]; }
		}

		public IMap<TPoint> To2D()
		{
			return map2D;
		}
	}
}
