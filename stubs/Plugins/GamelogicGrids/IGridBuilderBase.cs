// Stands in for Gamelogic Grids' IGridBuilderBase, the base interface of grid builders.
namespace Gamelogic.Grids
{
	public interface IGridBuilderBase
	{
	}
}
