// Stands in for Gamelogic Grids' RectGrid<TCell>: a rectangle of cells indexed by RectPoint.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
	public class RectGrid<TCell> : IGridSpace<RectPoint>
	{
		private readonly int width;
		private readonly int height;
		private readonly TCell[,] cells;

		private RectGrid(int width, int height)
		{
			this.width = width;
			this.height = height;
			cells = new TCell[width, height];
		}

		/// <summary>A grid holding the points (x, y) with 0 &lt;= x &lt; width and 0 &lt;= y &lt; height, all cells empty.</summary>
		public static RectGrid<TCell> Rectangle(int width, int height)
		{
			return new RectGrid<TCell>(width, height);
		}

		public int Width { get { return width; } }

		public bool Contains(RectPoint point)
		{
			return point.X >= 0 && point.Y >= 0 && point.X < width && point.Y < height;
		}

		/// <exception cref="ArgumentOutOfRangeException">when the point is not in the grid.</exception>
		public TCell this[RectPoint point]
		{
			get
			{
				CheckContains(point);
				return cells[point.X, point.Y];
			}
			set
			{
				CheckContains(point);
				cells[point.X, point.Y] = value;
			}
		}

		/// <summary>The cell at the point, or the default (null) for a point outside the grid.</summary>
		public TCell GetCell(RectPoint point)
		{
			return Contains(point) ? cells[point.X, point.Y] : default(TCell);
		}

		/// <summary>The points row by row, from y = 0 up, each row from x = 0.</summary>
		public IEnumerator<RectPoint> GetEnumerator()
		{
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					yield return new RectPoint(x, y);
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private void CheckContains(RectPoint point)
		{
			if (!Contains(point))
			{
				throw new ArgumentOutOfRangeException("point", point + " is not in the grid.");
			}
		}
	}
}
