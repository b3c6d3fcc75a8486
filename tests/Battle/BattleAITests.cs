/*
 * Tests the battle AI of a computer-controlled sorcerer lord who attacks a defending faction that
 * the player holds. The tests cover damage spells checked against mana and immunities, the
 * recording of units that can kill in one hit, and the enchantment slider's choice between damage
 * and enchantments in field and automatic battles. They also cover a confused unit's flight across
 * a 16x16 field. The constructor resets the static battle state of BattleGlobal, BattleTurnControl
 * and BattleUnitsMenager before each test, and Dispose puts back the global battle, tiles and
 * projector caught when the instance was built.
 */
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
        /// <summary>
        /// Static, so it is built by the first test of the class and reused by the rest; only the
        /// unit lists and factions are renewed per test.
        /// </summary>
        static BattleGlobal battle;
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the globals as they
        /// were before this test replaced them; Dispose restores them.
        /// </summary>
        readonly BattleGlobal before = BattleGlobal.me;
        readonly BattleTile[,] tiles = BattleGlobal.tiles;
        readonly BattleProjector projector = BattleGlobal.battleProjector;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh lord and AI.
        /// </summary>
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
            // The combat manager is a shared singleton, so one is made only when none exists yet.
            if (Singleton<WorldCombatManager>.Me == null) new GameObject("combat").AddComponent<WorldCombatManager>();
            BattleGlobal.me = battle;
            BattleGlobal.isBattleNow = false;
            BattleGlobal.isCustomBattle = false;
            lord.isControledByPlayer = false;
            lord.tiers = new int[12];
            // Ten mana against the fire bolt's cost of 5: a later 10 means nothing was cast, and a
            // 5 means exactly one cast.
            lord.battlemapMana = 10;
            // The lord attacks and acts now; the defender is a fresh faction that the player also
            // holds.
            BattleTurnControl.attackerFaction = BattleTurnControl.currentFaction = lord;
            BattleTurnControl.defenderFaction = Make.Faction();
            BattleTurnControl.playerFaction = BattleTurnControl.defenderFaction;
            BattleUnitsMenager.attacker = new WorldArmyData { faction = lord };
            BattleUnitsMenager.defender = new WorldArmyData { faction = BattleTurnControl.defenderFaction };
            // Fresh lists each test, so units left by an earlier test are not counted as allies or
            // foes.
            BattleUnitsMenager.attackerUnits = new List<BattleUnit>();
            BattleUnitsMenager.defenderUnits = new List<BattleUnit>();
            BattleUnitsMenager.attackerDefeatedUnits = new List<BattleUnit>();
            BattleUnitsMenager.defenderDefeatedUnits = new List<BattleUnit>();
        }

        public void Dispose()
        {
            BattleGlobal.me = before;
            BattleGlobal.tiles = tiles;
            BattleGlobal.battleProjector = projector;
        }

        /// <summary>
        /// Each unit stands on its own new tile that belongs to no grid, with one squad; it joins
        /// the attacker list only when its side is the attacker faction.
        /// </summary>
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
            // Stored under key 1, which matches the spell's id.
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
            // The only enemy is immune to fire, so the fire bolt can do it no harm.
            Unit(BattleTurnControl.defenderFaction).Stats.damageImunities.Add(DamageType.Fire);

            ai.StartCoroutine(ai.DamageSpellcasting());

            // Mana is still 10, so the bolt was not cast.
            Assert.Equal(10f, lord.battlemapMana);
        }

        [Fact]
        public void AnAttackerThatKillsWithItsAverageHitIsRecordedAsAThreat()
        {
            // The sides swap here: the AI plays the defender, whose unit is the attacker, and the
            // lord's unit is its prey.
            BattleTurnControl.currentFaction = ai.currentAIFaction = BattleTurnControl.defenderFaction;
            BattleUnit own = Unit(BattleTurnControl.defenderFaction), foe = Unit(lord);
            // The own unit's tile keeps the default x of 0, so the two stand one column apart.
            foe.position.Tile.x = 1;
            // The foe keeps the default 10 hit points; the test's name holds that this attack's
            // average hit fells it.
            own.Stats.attacks.Add(new Attack { attackType = AttackType.MeleeNormal, attackBonus = 100, criticalRange = 21, criticalMultiplier = 2, diceList = Make.Dice(10, DamageType.Slashing, WeaponType.Mundane) });
            own.CurrentMovementPoints = 5000;

            // The refresh reports that it found a target, and the foe's first listed killer is the
            // own unit.
            Assert.True(ai.RefreshOHKOTargets());
            Assert.Same(own, foe.unitsThatCanKillMe[0].attacker);
        }

        [Fact]
        public void ThePositiveEndOfTheEnchantmentSliderCastsDamageAndTheNegativeEndEnchantments()
        {
            // Added to the shared battle object only once, then reused by later tests.
            if (BattleGlobal.unitsMenager == null) BattleGlobal.unitsMenager = battle.gameObject.AddComponent<BattleUnitsMenager>();
            LearnFireBolt();
            Unit(BattleTurnControl.defenderFaction);
            AIBaseSlider slider = new AIBaseSlider { type = AIBaseSliderType.ENCHANTMENTS_INSTANTS, value = 100 };
            // The weak-or-strong target slider is present with default values.
            lord.AIStats = new AIFactionStats { baseSliders = new Dictionary<AIBaseSliderType, AIBaseSlider> { { slider.type, slider }, { AIBaseSliderType.WEAK_STRONG_TARGET, new AIBaseSlider() } } };

            ai.StartCoroutine(ai.AISpellcasting());
            // At value 100, mana falls from 10 to 5: one fire bolt was cast.
            Assert.Equal(5f, lord.battlemapMana);

            // The negative end goes for an enchantment, and the fire bolt is none.
            slider.value = -100;
            ai.StartCoroutine(ai.AISpellcasting());
            // At -100, mana stays at 5, so no second bolt was cast.
            Assert.Equal(5f, lord.battlemapMana);
        }

        [Fact]
        public void InAnAutomaticBattleThePositiveEndOfTheEnchantmentSliderCastsDamageAndTheNegativeEndEnchantments()
        {
            WorldCombatManager combat = Singleton<WorldCombatManager>.Me;
            // These are set only when missing or zero, so values left by other tests are kept.
            if (combat.tileTemplate == null) combat.tileTemplate = new GameObject("autoTile").AddComponent<BattleTile>().gameObject;
            if (Constants.Other == null) Constants.Other = new OtherConsts();
            if (Constants.Other.spellcraftDCModifier == 0) Constants.Other.spellcraftDCModifier = 10;
            LearnFireBolt();
            // The spell is now marked for automatic combat as well as damage.
            lord.tacticalSpellbook[1].descriptors = new[] { descriptorType.Damage, descriptorType.AutoCombat };
            AIBaseSlider slider = new AIBaseSlider { type = AIBaseSliderType.ENCHANTMENTS_INSTANTS, value = 100 };
            lord.AIStats = new AIFactionStats { baseSliders = new Dictionary<AIBaseSliderType, AIBaseSlider> { { slider.type, slider } } };
            WorldUnitData own = Make.Unit(Make.Stats(), lord), foe = Make.Unit(Make.Stats(), BattleTurnControl.defenderFaction);
            own.army.units.Add(own);
            foe.army.units.Add(foe);
            // Only the foe's army gets a tile, which lies on a plane.
            foe.army.Tile = new WorldTileData(new WorldTileData()) { plane = new WorldPlaneData() };
            AIAutoBattle auto = new AIAutoBattle(own.army, foe.army, null, false, true, false);

            auto.AutoSpellcasting(lord);
            // As on the field, value 100 spends one bolt's 5 mana.
            Assert.Equal(5f, lord.battlemapMana);

            // The negative end goes for an enchantment, and the fire bolt is none.
            slider.value = -100;
            auto.AutoSpellcasting(lord);
            Assert.Equal(5f, lord.battlemapMana);
        }

        /// <summary>A unit of the side on the field's tile x,y, ready to walk.</summary>
        static BattleUnit Placed(WorldFaction side, int x, int y)
        {
            // The unit is moved from its lone tile onto the grid tile, and its transform is placed
            // on that tile's position.
            BattleUnit u = Unit(side);
            u.position = new BattlePosition(u, BattleGlobal.tiles[x, y]);
            u.transform.position = BattleGlobal.tiles[x, y].transform.position;
            u.unitCollider = u.gameObject.AddComponent<BoxCollider>();
            u.sounds = u.gameObject.AddComponent<UnitSounds>();
            u.CurrentMovementPoints = 3000;
            return u;
        }

        [Fact]
        public void AConfusedUnitFleesOneTileFromAFoeInItsColumnOrItsRow()
        {
            // Tile i,j sits at world position (i, 0, j), so a tile's indices match its world x and
            // z.
            BattleGlobal.tiles = new BattleTile[16, 16];
            for (int i = 0; i < 16; i++)
                for (int j = 0; j < 16; j++)
                {
                    BattleTile tile = BattleGlobal.tiles[i, j] = new GameObject("BTile [" + i + ", " + j + "]").AddComponent<BattleTile>();
                    tile.x = i;
                    tile.y = j;
                    tile.transform.position = new Vector3(i, 0, j);
                    tile.graphNode = new Pathfinding.Node();
                }
            GameObject grid = new GameObject("projector");
            // The projector's Texture2D fields are filled while its object is inactive, so they
            // are in place before it is switched on; battleGrid is 1024x1024 (16 tiles times 64)
            // and the others are 128x128.
            grid.SetActive(false);
            BattleGlobal.battleProjector = grid.AddComponent<BattleProjector>();
            foreach (System.Reflection.FieldInfo f in typeof(BattleProjector).GetFields().Where(f => f.FieldType == typeof(Texture2D)))
                f.SetValue(BattleGlobal.battleProjector, new Texture2D(f.Name == "battleGrid" ? 16 * 64 : 128, f.Name == "battleGrid" ? 16 * 64 : 128));
            grid.SetActive(true);
            // The foe is three tiles up the fleeing unit's column.
            BattleUnit fleeing = Placed(lord, 5, 5), foe = Placed(BattleTurnControl.defenderFaction, 5, 8);

            ai.StartCoroutine(ai.Flee(fleeing));
            // The unit flees one tile straight away from the foe along the column: from 5,5 to
            // 5,4.
            Assert.Same(BattleGlobal.tiles[5, 4], fleeing.target);

            // Both the transform and the battle position are moved, so the foe now stands three
            // tiles along the fleeing unit's row.
            foe.transform.position = BattleGlobal.tiles[8, 5].transform.position;
            foe.position = new BattlePosition(foe, BattleGlobal.tiles[8, 5]);
            ai.StartCoroutine(ai.Flee(fleeing));
            // The unit now flees one tile along the row, away from the foe: from 5,5 to 4,5.
            Assert.Same(BattleGlobal.tiles[4, 5], fleeing.target);
        }
    }
}
