/// <summary>
/// Slots of the world's flag array (WorldGlobal.flags), which holds one slot per member, so the
/// members run from 0 without a gap. Events and spells address a slot by its number (flagID), the
/// event conditions read it (FlagValue) and the localization key is "event_" or "effect" plus the
/// member's name. The numbered slots are the ones that the game reads by number.
/// </summary>
public enum GlobalFlagsEnum
{
    /// <summary>Above 0: every turn rolls a forced event (simulation mode).</summary>
    EVENT_SIMULATION = 0,
    HARVEST_MOON = 1,
    /// <summary>Research from events equals the research from every other source.</summary>
    DOUBLE_RESEARCH = 2,
    /// <summary>Unrest added to every city, in percent.</summary>
    GLOBAL_UNREST = 3,
    /// <summary>Node power is raised by the conjunction bonus.</summary>
    CONJUNCTION = 4,
    /// <summary>Religious buildings give nothing.</summary>
    HERETIC = 5,
    /// <summary>Armies heal at half the rate.</summary>
    SLOW_HEALING = 6,
    /// <summary>Armies heal at twice the rate.</summary>
    FAST_HEALING = 7,
    /// <summary>Religious buildings count twice.</summary>
    FULLY_HERETIC = 8,
    /// <summary>Half unrest more in every city.</summary>
    PYRAMIDS = 9,
    /// <summary>A fifth of unrest more in every city.</summary>
    SCARLET_VOICE = 10,
    /// <summary>Ships and sea armies move further.</summary>
    TRADEWINDS = 11,
    /// <summary>No sorcerer gets power.</summary>
    MANA_SHORT = 12,
    /// <summary>Chance in percent that a unit killed on the map rises again.</summary>
    NECROMANCY_SPAWNING_BONUS = 13,
    /// <summary>Spells of the life circle cost half more.</summary>
    LIFE_MAGIC_COST = 14,
    /// <summary>Food and population growth of cities raised by a tenth.</summary>
    LORDS_OF_HEARTWOOD = 15,
    /// <summary>Terraforming spells cannot be cast.</summary>
    NO_TERRAFORMING = 16,
    /// <summary>Node power raised by this many percent.</summary>
    GREAT_INFUSION = 17,
    /// <summary>Cities do not grow.</summary>
    NO_POP_GROWTH = 18,
    VIGNETTE_INTENSITY = 19,
    VIGNETTE_COLOR = 20
}
