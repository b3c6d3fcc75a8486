/*
 * Declares Wrap, which maps one grid point to another grid point.
 */
namespace Gamelogic.Grids
{
	public interface IPointWrapper<TPoint> where TPoint : IGridPoint<TPoint>
	{
		TPoint Wrap(TPoint point);
	}
}
