/// <summary>
/// Colours a battle tile can be marked with by the battle projector.
/// </summary>
public enum TileColorEnum
{
	NEUTRAL,
	ALLY,
	ALLY_INVIS,
	ENEMY,
	ENEMY_INVIS,
	NO_POINTS,
	NO_POINTS_INVIS,
	GREEN_RANGE,
	YELLOW_RANGE,
	ORANGE_RANGE,
	PURPLE_RANGE,
	PURPLE_RANGE_INVIS
}
