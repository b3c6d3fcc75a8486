// Stands in for the Gamelogic Grids map that an alignment returns: another map moved by an offset.
using UnityEngine;

namespace Gamelogic.Grids
{
	internal class TranslatedMap<TPoint> : IMap<TPoint> where TPoint : IGridPoint<TPoint>
	{
		private readonly IMap<TPoint> baseMap;
		private readonly Vector2 offset;

		public TranslatedMap(IMap<TPoint> baseMap, Vector2 offset)
		{
			this.baseMap = baseMap;
			this.offset = offset;
		}

		public Vector2 this[TPoint point]
		{
			get { return baseMap[point] + offset; }
		}

		public TPoint this[Vector2 worldPoint]
		{
			get { return baseMap[worldPoint - offset]; }
		}

		public IMap3D<TPoint> To3DXY()
		{
			return new Map3DXY<TPoint>(this);
		}
	}
}
