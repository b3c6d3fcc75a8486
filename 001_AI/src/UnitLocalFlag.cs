/// <summary>
/// Indexes of a unit's flag array (D20Stats.localFlags) as plain numbers, for the combat engine,
/// which indexes the array and compares flagIDs with them directly.
/// </summary>
public static class UnitLocalFlag
{
    public const int Confusion = (int)StatsLocalFlags.Confusion;
    public const int Blurred = (int)StatsLocalFlags.Blurred;
    public const int Blided = (int)StatsLocalFlags.Blided;
    public const int Bane = (int)StatsLocalFlags.Bane;
    public const int ForceCage = (int)StatsLocalFlags.ForceCage;
    public const int ImmuneToFear = (int)StatsLocalFlags.ImmuneToFear;
    public const int ImmuneToGazeDeath = (int)StatsLocalFlags.ImmuneToGazeDeath;
    public const int ProMagicalDamage = (int)StatsLocalFlags.ProMagicalDamage;
    public const int Shock = (int)StatsLocalFlags.Shock;
}
