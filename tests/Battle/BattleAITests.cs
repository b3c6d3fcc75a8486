using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>
    /// The battle AI of a lord of the attacking side against the defenders: its spellcasting, its
    /// threats and a confused unit's flight.
    /// </summary>
    [Collection("Game")]
    public class BattleAITests : System.IDisposable
    {
        static BattleGlobal battle;
        readonly BattleGlobal before = BattleGlobal.me;
        readonly WorldSorcererLord lord = Make.Lord();
        readonly BattleAI ai = new GameObject("ai").AddComponent<BattleAI>();

        public BattleAITests()
        {
            if (battle == null)
            {
                new GameObject("BGUI");
                battle = new GameObject("battle").AddComponent<BattleGlobal>();
                battle.walls = new List<BattleUnit>();
                battle.gates = new List<BattleUnit>();
            }
            if (Singleton<WorldCombatManager>.Me == null) new GameObject("combat").AddComponent<WorldCombatManager>();
            BattleGlobal.me = battle;
            BattleGlobal.isBattleNow = false;
            BattleGlobal.isCustomBattle = false;
            lord.isControledByPlayer = false;
            lord.tiers = new int[12];
            lord.battlemapMana = 10;
            BattleTurnControl.attackerFaction = BattleTurnControl.currentFaction = lord;
            BattleTurnControl.defenderFaction = Make.Faction();
            BattleTurnControl.playerFaction = BattleTurnControl.defenderFaction;
            BattleUnitsMenager.attacker = new WorldArmyData { faction = lord };
            BattleUnitsMenager.defender = new WorldArmyData { faction = BattleTurnControl.defenderFaction };
            BattleUnitsMenager.attackerUnits = new List<BattleUnit>();
            BattleUnitsMenager.defenderUnits = new List<BattleUnit>();
            BattleUnitsMenager.attackerDefeatedUnits = new List<BattleUnit>();
            BattleUnitsMenager.defenderDefeatedUnits = new List<BattleUnit>();
        }

        public void Dispose()
        {
            BattleGlobal.me = before;
        }

        static BattleUnit Unit(WorldFaction side, int hitPoints = 10)
        {
            BattleUnit u = new GameObject("unit").AddComponent<BattleUnit>();
            u.worldUnit = Make.Unit(Make.Stats(), side);
            u.Stats.hitPoints = hitPoints;
            u.Stats.maxSquadCount = 1;
            u.position = new BattlePosition(u, new GameObject("tile").AddComponent<BattleTile>());
            (side == BattleTurnControl.attackerFaction ? BattleUnitsMenager.attackerUnits : BattleUnitsMenager.defenderUnits).Add(u);
            return u;
        }

        /// <summary>The lord's one battle spell: 10 fire damage to an enemy, for 5 of its 10 mana.</summary>
        void LearnFireBolt()
        {
            lord.tacticalSpellbook[1] = new TacticalSpell
            {
                id = 1, manaCastCost = 5, descriptors = new[] { descriptorType.Damage }, spellCircles = new SpellCircle[0],
                tacticalSpellAOE = SpellAreaOfEffect.SINGLE, tacticalTarget = BattleTargetEnum.Enemy,
                effects = new List<SpellEffect> { new DamageEffect { damageDies = Make.Dice(10, DamageType.Fire).ToArray() } },
            };
        }

        [Fact]
        public void ALordCastsNoDamageSpellAtAnEnemyItCannotHurt()
        {
            LearnFireBolt();
            Unit(BattleTurnControl.defenderFaction).Stats.damageImunities.Add(DamageType.Fire);

            ai.StartCoroutine(ai.DamageSpellcasting());

            Assert.Equal(10f, lord.battlemapMana);
        }

        [Fact]
        public void AnAttackerThatKillsWithItsAverageHitIsRecordedAsAThreat()
        {
            BattleTurnControl.currentFaction = ai.currentAIFaction = BattleTurnControl.defenderFaction;
            BattleUnit own = Unit(BattleTurnControl.defenderFaction), foe = Unit(lord);
            foe.position.Tile.x = 1;
            own.Stats.attacks.Add(new Attack { attackType = AttackType.MeleeNormal, attackBonus = 100, criticalRange = 21, criticalMultiplier = 2, diceList = Make.Dice(10, DamageType.Slashing, WeaponType.Mundane) });
            own.CurrentMovementPoints = 5000;

            Assert.True(ai.RefreshOHKOTargets());
            Assert.Same(own, foe.unitsThatCanKillMe[0].attacker);
        }

        [Fact]
        public void ThePositiveEndOfTheEnchantmentSliderCastsDamageAndTheNegativeEndEnchantments()
        {
            if (BattleGlobal.unitsMenager == null) BattleGlobal.unitsMenager = battle.gameObject.AddComponent<BattleUnitsMenager>();
            LearnFireBolt();
            Unit(BattleTurnControl.defenderFaction);
            AIBaseSlider slider = new AIBaseSlider { type = AIBaseSliderType.ENCHANTMENTS_INSTANTS, value = 100 };
            lord.AIStats = new AIFactionStats { baseSliders = new Dictionary<AIBaseSliderType, AIBaseSlider> { { slider.type, slider }, { AIBaseSliderType.WEAK_STRONG_TARGET, new AIBaseSlider() } } };

            ai.StartCoroutine(ai.AISpellcasting());
            Assert.Equal(5f, lord.battlemapMana);

            // The fire bolt enchants nothing.
            slider.value = -100;
            ai.StartCoroutine(ai.AISpellcasting());
            Assert.Equal(5f, lord.battlemapMana);
        }
    }
}
