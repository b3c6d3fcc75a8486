/// <summary>
/// Resource constants for comparisons with a tile's resource.
/// </summary>
public static class ResourceType
{
	public const WorldTileResources NONE = WorldTileResources.NONE;
}
