/// <summary>
/// Terrain of a tile. The first twelve (up to QUICKSAND) are the kinds a map is made of; movement tables are indexed by them (D20Utils: SWAMP 3, FOREST 4 and MOUNTAIN 6 for the terrain specialists, SEA 0 and SHORE 8 the water that water walkers cross, and the walkers' tiles 1 to 7 and 11).
/// </summary>
public enum WorldTileType
{
	SEA,
	PLAIN,
	GRASS,
	SWAMP,
	FOREST,
	HILL,
	MOUNTAIN,
	DESERT,
	SHORE,
	LAVA,
	AIR,
	QUICKSAND,
	WATER,
	NA,
	NONE
}
