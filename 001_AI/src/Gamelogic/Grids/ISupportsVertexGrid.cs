namespace Gamelogic.Grids
{
	/// <summary>
	/// A grid that can create a grid of its vertices.
	/// </summary>
	public interface ISupportsVertexGrid<TPoint> where TPoint : IGridPoint<TPoint>
	{
		/// <summary>
		/// The new grid keeps the point type and uses the requested cell type.
		/// </summary>
		IGrid<TNewCell, TPoint> MakeVertexGrid<TNewCell>();
	}
}
