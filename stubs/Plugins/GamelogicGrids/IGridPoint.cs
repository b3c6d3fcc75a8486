// Stands in for Gamelogic Grids' non-generic IGridPoint, the base of IGridPoint<TPoint>.
namespace Gamelogic.Grids
{
	public interface IGridPoint
	{
	}
}
