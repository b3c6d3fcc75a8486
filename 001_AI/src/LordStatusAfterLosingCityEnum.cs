/// <summary>
/// What losing a city means for its lord.
/// </summary>
public enum LordStatusAfterLosingCityEnum
{
	NOCHANGE,
	LOSS,
	BANISHMENT
}
