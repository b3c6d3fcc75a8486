/*
 * Tile grid builder interface that adds a presentation update taking a force flag.
 */
namespace Gamelogic.Grids
{ 
	public interface ITileGrid<TPoint> : IGridBuilderBase
	{
		void __UpdatePresentation(bool forceUpdate);
	}
}
