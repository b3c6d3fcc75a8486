// Stands in for Gamelogic Grids' RectPoint: a point on a square grid, with its eight neighbour directions.
using System;

namespace Gamelogic.Grids
{
	public struct RectPoint : IGridPoint<RectPoint>
	{
		public static readonly RectPoint North = new RectPoint(0, 1);
		public static readonly RectPoint East = new RectPoint(1, 0);
		public static readonly RectPoint South = new RectPoint(0, -1);
		public static readonly RectPoint West = new RectPoint(-1, 0);
		public static readonly RectPoint NorthEast = new RectPoint(1, 1);
		public static readonly RectPoint NorthWest = new RectPoint(-1, 1);
		public static readonly RectPoint SouthEast = new RectPoint(1, -1);
		public static readonly RectPoint SouthWest = new RectPoint(-1, -1);

		private readonly int x;
		private readonly int y;

		public int X { get { return x; } }
		public int Y { get { return y; } }

		public RectPoint(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>The number of straight steps between the two points.</summary>
		public int DistanceFrom(RectPoint other)
		{
			return Math.Abs(x - other.x) + Math.Abs(y - other.y);
		}

		public static RectPoint operator +(RectPoint a, RectPoint b)
		{
			return new RectPoint(a.x + b.x, a.y + b.y);
		}

		public bool Equals(RectPoint other)
		{
			return x == other.x && y == other.y;
		}

		public override bool Equals(object obj)
		{
			return obj is RectPoint && Equals((RectPoint)obj);
		}

		public override int GetHashCode()
		{
			return x * 37 + y;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}
}
