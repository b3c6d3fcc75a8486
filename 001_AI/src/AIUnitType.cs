/// <summary>
/// Roles of unit templates for the AI's army composition.
/// </summary>
public enum AIUnitType
{
	MELEE,
	RANGED,
	CASTER,
	SIEGE,
	CITIES,
	ROADS,
	CORRUPT,
	PURIFY,
	SIPHON
}
