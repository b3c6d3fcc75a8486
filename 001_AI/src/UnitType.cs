/// <summary>
/// Kind of unit; heroes and champions carry items and level further.
/// </summary>
public enum UnitType
{
	UNIT,
	HERO,
	CHAMPION,
	MONSTER,
	BUILDER,
	SHIP
}
