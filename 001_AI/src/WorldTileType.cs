/// <summary>
/// Terrain of a tile. The first twelve (up to QUICKSAND) are the kinds a map is made of; movement tables are indexed by them, and SEA (0) and SHORE (8) are the water that water walkers cross.
/// </summary>
public enum WorldTileType
{
	SEA,
	PLAIN,
	FOREST,
	HILL,
	MOUNTAIN,
	SWAMP,
	DESERT,
	GRASS,
	SHORE,
	LAVA,
	AIR,
	QUICKSAND,
	WATER,
	NA,
	NONE
}
