// Stands in for Gamelogic Grids' IVectorPoint<TPoint>: a point that is a vector (the base points of spliced grids).
namespace Gamelogic.Grids
{
	public interface IVectorPoint<TPoint> : IGridPoint<TPoint> where TPoint : IVectorPoint<TPoint>
	{
	}
}
