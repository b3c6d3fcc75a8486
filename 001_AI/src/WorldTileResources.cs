/// <summary>
/// The resources a tile can hold; 0 is none. Saved by name.
/// </summary>
public enum WorldTileResources
{
	NONE,
	RESOURCE_NONE = NONE,
	GOLD,
	SILVER,
	IRON,
	COAL,
	GEMS,
	MITHRIL,
	ADAMANTINE,
	QUICKSILVER,
	OBSIDIAN,
	YRMCRYSTALS,
	ETHERIUM,
	HEARTSTONE,
	DARKWOOD,
	NIGHTSHADE,
	BONEYARD,
	FERTILESOIL,
	WILDGAME,
	FISH,
	OYSTERS,
	WHALES
}
