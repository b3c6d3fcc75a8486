/// <summary>
/// Roles of the AI's armies. EMPTY (the default value) marks an army or queue entry with no role;
/// saved by name.
/// </summary>
public enum AIArmyType
{
	EMPTY,
	FIELD,
	FIELD_PLUS_SIEGE,
	SIEGE,
	GARRISON,
	PATROL,
	SCOUT,
	SETTLERS,
	BUILDERS,
	CORRUPTERS,
	PURIFIERS,
	SIPHON,
	LANDING
}
