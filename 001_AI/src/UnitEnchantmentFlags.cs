/// <summary>
/// Names of the unit flags (D20Stats.localFlags) that unit enchantments set.
/// </summary>
public static class UnitEnchantmentFlags
{
    public enum Flags
    {
        ImmunityToDispelsAgainstUnit = (int)StatsLocalFlags.ImmunityToDispelsAgainstUnit
    }
}
