/// <summary>
/// Slots of the battle's flag array (BattleGlobal.combatFlags), which holds one slot per member.
/// Combat enchantments address a slot by its number (CombatFlagChangeValueEffect.flagID), and the
/// localization key is "effect" plus the member's name.
/// </summary>
public enum CombatFlagEnum
{
    /// <summary>Units of the side under the winds do not fly.</summary>
    WindsofTerror = 0,
    /// <summary>Nothing can be summoned.</summary>
    NoSummoning = 1,
    /// <summary>No spells of the life circle.</summary>
    NoLifeMagic = 2,
    /// <summary>The first hostile spell of the other side is countered.</summary>
    AntiMagic = 3
}
