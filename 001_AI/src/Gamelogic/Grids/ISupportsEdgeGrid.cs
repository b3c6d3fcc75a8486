namespace Gamelogic.Grids
{
	/// <summary>
	/// A grid that can create a grid of its edges.
	/// </summary>
	public interface ISupportsEdgeGrid<TPoint> where TPoint : IGridPoint<TPoint>
	{
		/// <summary>
		/// The new grid has the same point type and starts with cells of the requested type.
		/// </summary>
		IGrid<TNewCell, TPoint> MakeEdgeGrid<TNewCell>();
	}
}
