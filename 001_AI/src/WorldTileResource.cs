/// <summary>
/// Resource constants for comparisons with a tile's resource.
/// </summary>
public static class WorldTileResource
{
	public const WorldTileResources None = WorldTileResources.NONE;
}
