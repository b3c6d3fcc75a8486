/// <summary>
/// Animations a unit model can play. The value indexes UnitAnimationControler's holders; gates
/// play value 3 to open and value 7 to close (BattleUnit.PlayGate).
/// </summary>
public enum UnitAnimationType
{
	IDLE = 0,
	IDLE_FLY = 1,
	WALK_NORMAL = 2,
	ATTACK_MELEE = 3,
	ATTACK_RANGED = 4,
	ATTACK_SPELL = 5,
	ATTACK_THROWN = 6,
	DIE = 7,
	HIT = 8,
	DODGE = 9,
	WALK_FLY = 10,
	FLY = 11,
	STARTING = 12,
	LANDING = 13,
	TELEPORT = 14,
	ATTACK_ABILITY = 15,
	ABILITY_WORLD = 16
}
