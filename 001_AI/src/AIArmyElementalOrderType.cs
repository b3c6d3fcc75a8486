/// <summary>
/// Lists fifteen kinds of elementary AI army order, with explicit integer values running
/// consecutively from 0 to 14.
/// </summary>
public enum AIArmyElementalOrderType {
	MOVE = 0,
	MOVE_BUILD_ROAD = 1,
	WAIT = 2,
	WAIT_MERGE = 3,
	ATTACK = 4,
	SPLIT = 5,
	MERGE_TO_ARMY = 6,
	MERGE_TO_ARMY_ONCE = 7,
	MERGE_TO_TILE_TYPE = 8,
	MERGE_TO_TILE_TYPE_ONCE = 9,
	FOUND_CITY = 10,
	CORRUPT_PURIFY = 11,
	BUILD_SIPHON = 12,
	WAIT_SIPHON = 13,
	INTERACT_WITH = 14,
}
