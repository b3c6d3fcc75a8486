/// <summary>
/// The planes of the world. Tables and tree pools are indexed by its number.
/// </summary>
public enum PlaneType
{
	PRIME,
	SHADOW,
	PARADISE,
	AIR,
	WATER,
	FIRE,
	EARTH,
	LAND
}
