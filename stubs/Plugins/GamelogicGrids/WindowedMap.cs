// Stands in for Gamelogic Grids' WindowedMap<TPoint>: a map together with a window that a grid can be aligned in.
using UnityEngine;

namespace Gamelogic.Grids
{
	public class WindowedMap<TPoint> where TPoint : IGridPoint<TPoint>
	{
		private readonly IMap<TPoint> baseMap;
		private readonly Rect window;
		private readonly Vector2 cellDimensions;

		internal WindowedMap(IMap<TPoint> baseMap, Rect window, Vector2 cellDimensions)
		{
			this.baseMap = baseMap;
			this.window = window;
			this.cellDimensions = cellDimensions;
		}

		/// <summary>
		/// The map moved so that the lower left corner of the box around the grid's cells lies on
		/// the window's lower left corner.
		/// </summary>
		public IMap<TPoint> AlignBottomLeft(IGridSpace<TPoint> grid)
		{
			bool any = false;
			Vector2 min = Vector2.zero;
			foreach (TPoint point in grid)
			{
				Vector2 corner = baseMap[point] - cellDimensions / 2;
				if (!any || corner.x < min.x)
				{
					min.x = corner.x;
				}
				if (!any || corner.y < min.y)
				{
					min.y = corner.y;
				}
				any = true;
			}
			return new TranslatedMap<TPoint>(baseMap, new Vector2(window.xMin, window.yMin) - min);
		}
	}
}
