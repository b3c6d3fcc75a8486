/// <summary>
/// Kind of attack a unit makes: melee, ranged, gaze and breath phases of the D20 combat.
/// </summary>
public enum AttackType
{
	MeleeNormal,
	MeleeThrown,
	MeleeUnarmed,
	MeleeGaze,
	RangedNormal,
	RangedMagical,
	RangedBreath,
	GazeAttack,
	Custom
}
