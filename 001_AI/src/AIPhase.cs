/// <summary>
/// Phases of an AI lord's turn.
/// </summary>
public enum AIPhase
{
	DIPLOMACY,
	UNITS_PRODUCTION,
	MANAGE_RESOURCES,
	MANAGE_BUILDINGS,
	ARMIES_ORDERS
}
