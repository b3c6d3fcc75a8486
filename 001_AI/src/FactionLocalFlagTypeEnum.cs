/// <summary>
/// Unit flags (D20Stats.localFlags) that the tactical spells test; the same slots as
/// StatsLocalFlags.
/// </summary>
public enum FactionLocalFlagTypeEnum
{
    ImmuneToTacticalSpells = (int)StatsLocalFlags.ImmuneToTacticalSpells
}
