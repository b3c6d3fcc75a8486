/// <summary>
/// Downloadable content a template belongs to; NONE (also None) is the base game. Read by name from
/// the XML data.
/// </summary>
public enum DLCType
{
	NONE,
	LONG_TONGUE,
	ELVEN_HUSSAR,
	OGRE_MAGE,
	KING_TIGER,
	LORD_0,
	MAGIC_ITEM_0,
	None = NONE
}
