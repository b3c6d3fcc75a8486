/// <summary>
/// A condition a random event checks on a city.
/// </summary>
public enum CityConditionEnum
{
	isCoastal,
	hasCorrupted,
	hasHighUnrest,
	hasSpaceFlora,
	hasSpaceFauna,
	hasSpaceMineral
}
