/// <summary>
/// Moments at which a unit plays a sound.
/// </summary>
public enum UnitSoundType
{
	OnWalk,
	OnMeleeAttack,
	OnRangedAttack,
	OnHit,
	OnDie
}
