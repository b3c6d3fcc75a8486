/// <summary>
/// A cell of a terrain's detail map.
/// </summary>
public struct TerrainCoord
{
	public int x;
	public int y;
}
