/// <summary>
/// Slots of a sorcerer's flag array (WorldSorcererLord.flags, a hundred slots) that events and
/// spells name. Effects address a slot by its number (flagID), and the localization key is
/// "effect" plus the member's name.
/// </summary>
public enum LocalFlagsEnum
{
    /// <summary>Mana that the sorcerer gains whenever a living unit dies on the map.</summary>
    WELL_OF_MISERY = 0,
    /// <summary>Experience from rewards raised by this many percent.</summary>
    REWARD_EXP_BONUS = 4,
    MANA_SHIELD = 8,
    /// <summary>The sorcerer's power is cut.</summary>
    MANA_SHORT = 12
}
