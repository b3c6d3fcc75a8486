/// <summary>
/// What a diplomacy subject trades; saved by name.
/// </summary>
public enum AIDiplomacySubjectType
{
	STATE_CHANGE,
	MAIN_RESOURCE,
	CITY,
	ITEMS,
	SPELL,
	UNIT,
	WORLD_RESOURCE,
	MAP,
	INFO,
	THREAT
}
