/// <summary>
/// The races of factions, cities and units. Tables are indexed by its number.
/// </summary>
public enum FactionRace
{
	HIGH_MEN,
	DWARVES,
	GRAY_ELVES,
	DARK_ELVES,
	ORCS,
	GOBLINS,
	DRACONIANS,
	INSECTOIDS,
	GIANTS,
	GOLEMS,
	UNHALLOWED,
	ANIMALS,
	SUMMONS
}
