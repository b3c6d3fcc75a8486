// Stands in for Gamelogic Grids' RectMap: places RectPoints in the plane, cell centers one cell size apart.
using UnityEngine;

namespace Gamelogic.Grids
{
	public class RectMap : IMap<RectPoint>
	{
		private readonly Vector2 cellDimensions;

		public RectMap(Vector2 cellDimensions)
		{
			this.cellDimensions = cellDimensions;
		}

		public Vector2 this[RectPoint point]
		{
			get { return new Vector2(point.X * cellDimensions.x, point.Y * cellDimensions.y); }
		}

		public RectPoint this[Vector2 worldPoint]
		{
			get { return new RectPoint(Mathf.RoundToInt(worldPoint.x / cellDimensions.x), Mathf.RoundToInt(worldPoint.y / cellDimensions.y)); }
		}

		/// <summary>This map, to be aligned in the given window.</summary>
		public WindowedMap<RectPoint> WithWindow(Rect window)
		{
			return new WindowedMap<RectPoint>(this, window, cellDimensions);
		}

		public IMap3D<RectPoint> To3DXY()
		{
			return new Map3DXY<RectPoint>(this);
		}
	}
}
