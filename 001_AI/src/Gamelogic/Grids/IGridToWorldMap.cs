using UnityEngine;

namespace Gamelogic.Grids
{
	/// <summary>
	/// Converts a grid point to a world vector. This may or may not also include a rotation matrix to align
	/// vectors so that the grid is presented in the desired way.
	/// </summary>
	/// <typeparam name="TPoint">The type of the point that translate.</typeparam>
	/// <remarks>
	/// GridPointToWorldTranslator classes are used separate the translation for different grids in Gamelogic's
	/// Grids Engine. They can be used to implement different kinds of grid styles, for example going from
	/// locally oddr to locally even  representation.
	/// </remarks>
	public interface IGridToWorldMap<TPoint> where TPoint : IGridPoint<TPoint>
	{
		/// <summary>
		/// This only returns a 2D vector. Placing the point on a world plane in 3D is left to other
		/// maps, such as IMap3D.
		/// </summary>
		Vector2 this[TPoint point] {get;}
	}
}
