/// <summary>
/// What a unit strikes with; appended to the melee attack sound name.
/// </summary>
public enum UnitSoundMeleeAttackType
{
}
