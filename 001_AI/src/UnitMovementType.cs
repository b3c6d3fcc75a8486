/// <summary>
/// How a unit moves on the world map; parsed by name from the unit types data.
/// </summary>
public enum UnitMovementType
{
	WALKER,
	FLYER,
	WATER,
	AMPHIBIAN
}
