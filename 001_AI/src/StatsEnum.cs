/// <summary>
/// Indexes into D20Stats.statsModificationsIndicator, as the buff effects fill it (0 strength,
/// 3 fortitude, 4 will, 5 dexterity, 6 movement points, 9 reflex, 10 intelligence).
/// </summary>
public enum StatsEnum
{
	strenth = 0,
	fortitude = 3,
	will = 4,
	dexterity = 5,
	movementPoints = 6,
	reflex = 9,
	intelligence = 10
}
