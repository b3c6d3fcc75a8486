/// <summary>
/// Slots of a unit's flag array (D20Stats.localFlags). Spell effects address a slot by its number
/// (UnitLocalFlagChangeValueEffect.flagID), and the localization key is "effect" plus the member's
/// name. The members run from 0 without a gap, so the array can hold one slot per member. The
/// numbered slots are the ones that the game also reads by number.
/// </summary>
public enum StatsLocalFlags
{
    /// <summary>No ranged attacks.</summary>
    Marked = 0,
    /// <summary>No ranged attacks.</summary>
    Bloodlust = 1,
    /// <summary>The unit does not heal on the map.</summary>
    NoNaturalHealing = 2,
    Immobilized = 3,
    /// <summary>No movement and no action.</summary>
    Dazed = 4,
    Stunned = 5,
    /// <summary>The unit comes back after a won battle.</summary>
    ReviveAfterBattle = 6,
    /// <summary>The unit dies when the battle ends.</summary>
    DiesAfterBattle = 7,
    /// <summary>No magical ranged attacks.</summary>
    Curse = 8,
    /// <summary>Not affected by mind spells.</summary>
    Mindless = 9,
    ImmuneToTacticalSpells = 10,
    ImmuneToDirectDamage = 11,
    /// <summary>No range penalty.</summary>
    BToKUsed = 12,
    /// <summary>The unit has been lifted off its tile by a battlefield feature.</summary>
    HasSpecialMove = 13,
    /// <summary>No spells and no auras.</summary>
    Silence = 14,
    /// <summary>Each count spends one attack against the unit.</summary>
    Confusion = 15,
    /// <summary>Attacks against the unit may miss.</summary>
    Blurred = 16,
    /// <summary>The unit attacks at a penalty.</summary>
    Blided = 17,
    /// <summary>Direct spell damage lowered by this many percent.</summary>
    SpellDamageReduction = 18,
    ImmuneToSpellDamage = 19,
    /// <summary>The unit makes no melee attacks.</summary>
    CannotAttack = 20,
    HolySmite = 21,
    /// <summary>Mundane damage doubled against the undead.</summary>
    Bane = 22,
    SpellLock = 23,
    /// <summary>Immune to all damage.</summary>
    ForceCage = 24,
    /// <summary>Levels that the unit may gain above its limit.</summary>
    LevelCapBonus = 25,
    ImmuneToDeath = 26,
    ImmuneToFear = 27,
    ImmuneToGazeDeath = 28,
    /// <summary>The unit's weapons count as magical.</summary>
    ProMagicalDamage = 29,
    /// <summary>The unit's attacks are made against touch armour class.</summary>
    Shock = 30,
    ImmunityToDispelsAgainstUnit = 31
}
