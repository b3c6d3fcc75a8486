/// <summary>
/// Unit flags (D20Stats.localFlags) that the battlefield features set; the same slots as
/// StatsLocalFlags.
/// </summary>
public enum Flags
{
    HasSpecialMove = (int)StatsLocalFlags.HasSpecialMove
}
