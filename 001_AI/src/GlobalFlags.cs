/// <summary>
/// World flags read by name in the power and battle code; the same slots of WorldGlobal.flags as
/// GlobalFlagsEnum.
/// </summary>
public enum GlobalFlags
{
    Conjunction = (int)GlobalFlagsEnum.CONJUNCTION,
    NECROMANCY_SPAWNING_BONUS = (int)GlobalFlagsEnum.NECROMANCY_SPAWNING_BONUS
}
