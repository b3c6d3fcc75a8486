/// <summary>
/// What a unit shoots with; appended to the ranged attack sound name.
/// </summary>
public enum UnitSoundRangedAttackType
{
}
