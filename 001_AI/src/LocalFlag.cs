/// <summary>
/// Slots of a sorcerer's flag array (WorldSorcererLord.flags) read by name by the global
/// enchantments; the slots LocalFlagsEnum leaves free.
/// </summary>
public enum LocalFlag
{
    /// <summary>Spell resistance of the sorcerer against hostile global enchantments.</summary>
    SpellResistance = 13
}
