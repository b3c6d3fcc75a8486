/// <summary>
/// Slots of a city's localFlags array (WFCity.localFlags, ten slots). Spell effects address a slot
/// by its number (CityLocalFlagChangeValueEffect.flagID), and the localization key of the effect is
/// "effect" plus the member's name. Slots 5, 6 and 8 are also read by number: 5 adds to the
/// missile armour bonus behind the walls, 6 adds wall levels, 8 blocks hostile spells.
/// </summary>
public enum CityLocalFlagsEnum
{
    /// <summary>Each count gives a unit made in the city one level of experience.</summary>
    ALTAR_OF_BATTLE = 0,
    /// <summary>Religious buildings of the city give nothing.</summary>
    HERETIC = 1,
    /// <summary>Resources around the city give their base income twice.</summary>
    EXPLOITED_RESOURCES = 2,
    /// <summary>Armies in the city heal without the building bonus, whatever they did last turn.</summary>
    WELLSPRING_OF_LIFE = 3,
    /// <summary>Healing bonus of armies in the city, in percent.</summary>
    NATURAL_HEALING_MODIFIER = 4,
    /// <summary>Extra missile armour class of defenders behind the walls.</summary>
    WALL_DEFENCE_BONUS = 5,
    /// <summary>Wall levels added to the city's own.</summary>
    WALLS = 6,
    ESSENCE_OF_FIRE = 7,
    /// <summary>Hostile spells of sorcerers cannot target the city.</summary>
    CONSECRATION = 8,
    /// <summary>Power that each adjacent volcano gives the city.</summary>
    NEAR_VOLCANO = 9
}
