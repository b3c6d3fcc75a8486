/*
 * Declares two enums of condition names. ConditionType lists checks on war and peace, enemy spell
 * casts, negative enchantments, and farmer, spell and tax levels. ConditionsTreeNodeType has one
 * member, AtWar.
 */
namespace AI
{
    /// <summary>
    /// Members take implicit values in declaration order, so inserting one anywhere shifts the
    /// value of every later member.
    /// </summary>
    public enum ConditionType
    {
        /// <summary>
        /// Empty comes first, so it has value 0 and is what default(ConditionType) gives.
        /// </summary>
        Empty,
        AtWar,
        AtPeace,
        HasAtLeastParthenon,
        IsWeakest,
        AtWarSamePlane,
        AtWareLife5Plus,
        AtWar5DestrOr6DeathFire,
        AtWarMany,
        AtWarWithDeath,
        AtWarOtherPlane,
        AtWarEnemyNearCapital,
        AtWarDraco50,
        AtWarSamePlaneEnemyIsStronger,
        AtWarEnemyOnAir,
        AtWarHostileMagic,
        AtWarPositiveOnSelf,
        EnemyCastUpheaval,
        EnemyCastGravity,
        EnemyCastUnchangingWorld,
        EnemyCastPerpetualDarkness,
        EnemyCastBlackMagic,
        EnemyCastNaturesCure,
        EnemyCastNaturesWrath,
        EnemyCastChaos,
        EnemyCastInfuseSun,
        EnemyCastDestructionAegis,
        EnemyCastDivineConduit,
        EnemyCastManaShield,
        EnemyCastMagicSuppress,
        EnemyCastWarpNode,
        NegativeFoodEnch,
        NegativeUnrestEnch,
        NegativeProductionEnch,
        NegativePopulationEnch,
        NegativeCityEnch,
        Farmers10,
        Farmers25,
        Farmers40,
        Farmers60,
        Spells10,
        Spells25,
        Spells40,
        Spells60,
        /// <summary>
        /// The numbers follow declaration order, not the digits in the names: Tax01 is 44, Tax05 is
        /// 45, Tax03 is 46 and Tax04 is 47.
        /// </summary>
        Tax01,
        Tax05,
        Tax03,
        Tax04,
        AtWarWeakCities,
        AtWarStrongCities,
        IsUnhallowed,
        AtWarFlying50,
        ExploringAirFire
    }

    public enum ConditionsTreeNodeType
    {
        AtWar
    }
}
