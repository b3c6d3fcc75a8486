/*
 * Data records: tunable numbers for special abilities, and level-up abilities carrying an AI bonus
 * value and the classes they require.
 */
using System.Collections.Generic;

public class SpecialAbilitiesVariables
{
    public int chargeDamageBonus;

    public float createUndeadChance;

    public int inspireCourageBonuses;

    public int inspireGreatnessBonuses;

    public int inspireHeroicsBonuses;

    public int rapidShotPenalty;

    public int dodgeBonus;

    public int toughnessBonus;

    public int greatFortitudeBonus;

    public int indomitableWillBonus;

    public int lightningReflexBonus;
}

public class LvlUpAbility
{
    public SpecialAbility ability;
    public int AIBonus;
    public List<CharacterClassEnum> classPrerequisite;
}
