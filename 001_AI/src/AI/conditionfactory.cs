/*
 * Maps each ConditionType to a fresh condition node and builds a table of node titles indexed by
 * enum value. Create is the single switch: it returns a new instance per call, or null for a type
 * it does not list. Initialize calls Create for every enum index, reads each Title and stores it
 * in the static ConditionTypes array. ConditionTypes stays null until Initialize has run, so
 * callers that read it need Initialize first.
 */
using AI.Conditions;

namespace AI
{
    public static class ConditionFactory
    {
        /// <summary>
        /// Holds one Title per enum index, plus one trailing slot that Initialize never fills.
        /// Entries stay null where no node could be made.
        /// </summary>
        public static string[] ConditionTypes { get; private set; }

        public static void Initialize()
        {
            // Enum.GetNames counts the declared names, and the loop casts each index straight to
            // ConditionType. Titles therefore land in the right slot only when the enum values run
            // 0, 1, 2 and so on without gaps.
            int enumLength = System.Enum.GetNames(typeof(ConditionType)).Length;
            // The length is the name count plus one, so 60 names give 61 slots, with index 60 left
            // null.
            ConditionTypes = new string[enumLength + 1];
            for(int i = 0; i < enumLength; i++)
            {
                try
                {
                    // Each call builds a throwaway node just to read the Title its constructor
                    // sets. For the node classes shown here, that is the enum name or Empty.
                    ConditionTypes[i] = Create((ConditionType)i).Title;
                }
                catch (System.NullReferenceException)
                {
                    // When Create returns null, reading .Title throws NullReferenceException. It
                    // is caught here, the type is logged to the Unity console, and its slot stays
                    // null, so one unmapped type does not stop the rest.
                    UnityEngine.Debug.Log((ConditionType)i);
                }
            }
        }

        /// <summary>
        /// Every case constructs a new node, so graph nodes do not share state such as res through
        /// this factory. Adding a ConditionType needs a case here, or Create yields null and
        /// Initialize leaves that title null.
        /// </summary>
        public static BaseCondition Create(ConditionType nodeType)
        {
            switch (nodeType)
            {
                // Each case pairs an enum value with its node class. For the node classes shown,
                // the constructor, not this switch, sets Type and Title to the matching value.
                case ConditionType.Empty:
                    return new EmptyConditionNode();
                case ConditionType.AtWar:
                    return new AtWar();
                case ConditionType.AtPeace:
                    return new AtPeace();
                case ConditionType.HasAtLeastParthenon:
                    return new HasAtLeastParthenon();
                case ConditionType.IsWeakest:
                    return new IsWeakest();
                case ConditionType.AtWarSamePlane:
                    return new AtWarSamePlane();
                case ConditionType.AtWareLife5Plus:
                    return new AtWareLife5Plus();
                case ConditionType.AtWar5DestrOr6DeathFire:
                    return new AtWar5DestrOr6DeathFire();
                case ConditionType.AtWarMany:
                    return new AtWarMany();
                case ConditionType.AtWarDraco50:
                    return new AtWarDraco50();
                case ConditionType.AtWarWithDeath:
                    return new AtWarWithDeath();
                case ConditionType.AtWarOtherPlane:
                    return new AtWarOtherPlane();
                case ConditionType.AtWarSamePlaneEnemyIsStronger:
                    return new AtWarSamePlaneEnemyIsStronger();
                case ConditionType.AtWarPositiveOnSelf:
                    return new AtWarPositiveOnSelf();
                case ConditionType.AtWarEnemyOnAir:
                    return new AtWarEnemyOnAir();
                case ConditionType.AtWarEnemyNearCapital:
                    return new AtWarEnemyNearCapital();
                case ConditionType.AtWarHostileMagic:
                    return new AtWarHostileMagic();
                case ConditionType.EnemyCastUpheaval:
                    return new EnemyCastUpheaval();
                // This case builds an EnemyCastGravity node, so its Type and Title are
                // EnemyCastGravity.
                case ConditionType.EnemyCastGravity:
                    return new EnemyCastGravity();
                case ConditionType.EnemyCastUnchangingWorld:
                    return new EnemyCastUnchangingWorld();
                case ConditionType.EnemyCastPerpetualDarkness:
                    return new EnemyCastPerpetualDarkness();
                case ConditionType.EnemyCastBlackMagic:
                    return new EnemyCastBlackMagic();
                case ConditionType.EnemyCastNaturesCure:
                    return new EnemyCastNaturesCure();
                case ConditionType.EnemyCastNaturesWrath:
                    return new EnemyCastNaturesWrath();
                case ConditionType.EnemyCastChaos:
                    return new EnemyCastChaos();
                case ConditionType.EnemyCastInfuseSun:
                    return new EnemyCastInfuseSun();
                case ConditionType.EnemyCastDestructionAegis:
                    return new EnemyCastDestructionAegis();
                case ConditionType.EnemyCastDivineConduit:
                    return new EnemyCastDivineConduit();
                case ConditionType.EnemyCastManaShield:
                    return new EnemyCastManaShield();
                case ConditionType.EnemyCastMagicSuppress:
                    return new EnemyCastMagicSuppress();
                case ConditionType.EnemyCastWarpNode:
                    return new EnemyCastWarpNode();
                case ConditionType.NegativeFoodEnch:
                    return new NegativeFoodEnch();
                case ConditionType.NegativeUnrestEnch:
                    return new NegativeUnrestEnch();
                case ConditionType.NegativeProductionEnch:
                    return new NegativeProductionEnch();
                case ConditionType.NegativePopulationEnch:
                    return new NegativePopulationEnch();
                case ConditionType.NegativeCityEnch:
                    return new NegativeCityEnch();
                case ConditionType.Farmers10:
                    return new Farmers10();
                case ConditionType.Farmers25:
                    return new Farmers25();
                case ConditionType.Farmers40:
                    return new Farmers40();
                case ConditionType.Farmers60:
                    return new Farmers60();
                case ConditionType.Spells10:
                    return new Spells10();
                case ConditionType.Spells25:
                    return new Spells25();
                case ConditionType.Spells40:
                    return new Spells40();
                case ConditionType.Spells60:
                    return new Spells60();
                case ConditionType.Tax01:
                    return new Tax01();
                case ConditionType.Tax03:
                    return new Tax03();
                case ConditionType.Tax04:
                    return new Tax04();
                case ConditionType.Tax05:
                    return new Tax05();
                case ConditionType.AtWarWeakCities:
                    return new AtWarWeakCities();
                case ConditionType.AtWarStrongCities:
                    return new AtWarStrongCities();
                case ConditionType.ExploringAirFire:
                    return new ExploringAirFire();
                case ConditionType.IsUnhallowed:
                    return new IsUnhallowed();
                case ConditionType.AtWarFlying50:
                    return new AtWarFlying50();
            }
            // This is reached for any value without a case, including an int cast to ConditionType
            // that matches no case. Initialize relies on this null to log the type.
            return null;
        }
    }
}
