// Stands in for Gamelogic Grids' ICell, the marker interface of grid cells.
namespace Gamelogic.Grids
{
	public interface ICell
	{
	}
}
