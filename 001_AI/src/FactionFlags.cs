/// <summary>
/// Names of a faction's flags (WorldFaction.factionFlags, five slots). Slot 1 is set by Winds of
/// Terror and slot 2 by Slow Time, which use the numbers.
/// </summary>
public static class FactionFlags
{
    public enum Flags
    {
        /// <summary>Units of the faction move less on a plane under Domain of Storms.</summary>
        DomainofStorms = 0
    }
}
