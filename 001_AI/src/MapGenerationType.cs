/// <summary>
/// The shape of the land a plane is generated with; saved by name.
/// </summary>
public enum MapGenerationType
{
	PANGEA,
	CONTINENTS2,
	CONTINENTS3,
	ISLANDS,
	RANDOM
}
