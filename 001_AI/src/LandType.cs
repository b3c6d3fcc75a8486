/// <summary>
/// Terrain kinds by what they are made of; water is the open sea type.
/// </summary>
public static class LandType
{
	public const WorldTileType WATER = WorldTileType.SEA;
}
