// Stands in for Gamelogic Grids' ISplicedVectorPoint<TPoint, TBasePoint>: a point made of a base vector point and a splice index.
namespace Gamelogic.Grids
{
	public interface ISplicedVectorPoint<TPoint, TBasePoint> : IGridPoint<TPoint>
		where TPoint : ISplicedVectorPoint<TPoint, TBasePoint>
		where TBasePoint : IVectorPoint<TBasePoint>
	{
	}
}
