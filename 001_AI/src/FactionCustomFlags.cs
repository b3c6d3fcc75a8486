/// <summary>
/// World flags that the cities read by name; the same slots of WorldGlobal.flags as
/// GlobalFlagsEnum.
/// </summary>
public enum FactionCustomFlags
{
    GLOBAL_UNREST_BONUS = (int)GlobalFlagsEnum.GLOBAL_UNREST,
    HERETIC = (int)GlobalFlagsEnum.HERETIC,
    FULLY_HERETIC = (int)GlobalFlagsEnum.FULLY_HERETIC,
    PYRAMIDS = (int)GlobalFlagsEnum.PYRAMIDS,
    SCARLET_VOICE = (int)GlobalFlagsEnum.SCARLET_VOICE,
    LORDS_OF_HEARTWOOD = (int)GlobalFlagsEnum.LORDS_OF_HEARTWOOD,
    NO_POP_GROWTH = (int)GlobalFlagsEnum.NO_POP_GROWTH
}
