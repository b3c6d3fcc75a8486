/*
 * Exercises BattleGlobal's end-of-battle rules, experience and undead raising, plus a few spell
 * effects. Each test sets the game's static battle state directly, calls one method and asserts on
 * the statics or units it changes. A single BattleGlobal instance is shared by every test in the
 * class, and the constructor resets the factions and the four unit lists before each test. Tests
 * that swap other statics, such as the armies, the spell dictionary or BattleGlobal.me, save the
 * old value first and restore it in a finally block. That way a failed assertion still leaves the
 * next test with the state it expects.
 */
using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>
    /// The "Game" collection keeps these tests from running in parallel with other classes in it,
    /// which matters because they all read and write the same static battle state.
    /// </summary>
    [Collection("Game")]
    public class OutcomeTests
    {
        /// <summary>
        /// Created on the first construction and then reused, since xUnit builds a new OutcomeTests
        /// for every test while this static field survives.
        /// </summary>
        static BattleGlobal battle;

        public OutcomeTests()
        {
            // Only the first constructed instance creates the BGUI object and then the battle
            // object, in that order; later tests reuse both.
            if (battle == null)
            {
                new GameObject("BGUI");
                battle = new GameObject("battle").AddComponent<BattleGlobal>();
            }
            // Every test starts outside a battle, as a custom battle, with fresh factions on both
            // sides, no player faction and empty live and defeated lists, so units added by one
            // test never count in the next.
            BattleGlobal.isBattleNow = false;
            BattleGlobal.isCustomBattle = true;
            BattleTurnControl.attackerFaction = Make.Faction();
            BattleTurnControl.defenderFaction = Make.Faction();
            BattleTurnControl.playerFaction = null;
            BattleUnitsMenager.attackerUnits = new List<BattleUnit>();
            BattleUnitsMenager.defenderUnits = new List<BattleUnit>();
            BattleUnitsMenager.attackerDefeatedUnits = new List<BattleUnit>();
            BattleUnitsMenager.defenderDefeatedUnits = new List<BattleUnit>();
        }

        /// <summary>
        /// A battle unit wrapping a fresh world unit; a dead unit is one with zero hit points,
        /// which is how these tests mark a side's losses.
        /// </summary>
        static BattleUnit Unit(bool alive = true, int level = 1)
        {
            BattleUnit u = new GameObject("unit").AddComponent<BattleUnit>();
            u.worldUnit = Make.Unit();
            u.Stats.level = level;
            if (!alive) u.Stats.hitPoints = 0;
            return u;
        }

        /// <summary>
        /// A dead unit for the experience tests, carrying the yield it gives and the squad size it
        /// started with against its maximum.
        /// </summary>
        static BattleUnit Fallen(int expYield, int level, int startingSquad, int maxSquad)
        {
            BattleUnit u = Unit(false, level);
            u.worldUnit.expYield = expYield;
            u.Stats.startingSquadCount = startingSquad;
            u.Stats.maxSquadCount = maxSquad;
            return u;
        }

        [Fact]
        public void TheSideStillStandingWinsAndNoneStandingIsADraw()
        {
            // One live attacker against one dead defender gives ATTACKER.
            BattleUnitsMenager.attackerUnits.Add(Unit());
            BattleUnitsMenager.defenderUnits.Add(Unit(alive: false));
            battle.FindWinner(false);
            Assert.Equal(BattleWinner.ATTACKER, BattleGlobal.battleResults);

            // With a live defender added, each side has a unit standing and the expected result is
            // DEFENDER.
            BattleUnitsMenager.defenderUnits.Add(Unit());
            battle.FindWinner(false);
            Assert.Equal(BattleWinner.DEFENDER, BattleGlobal.battleResults);

            // Killing the live unit on each side leaves nobody standing, which gives DRAW.
            BattleUnitsMenager.attackerUnits[0].Stats.hitPoints = 0;
            BattleUnitsMenager.defenderUnits[1].Stats.hitPoints = 0;
            battle.FindWinner(false);
            Assert.Equal(BattleWinner.DRAW, BattleGlobal.battleResults);
        }

        [Fact]
        public void AForcedWinGoesToThePlayersSide()
        {
            // With the forced flag set, the result follows the player's faction, even though only
            // an attacker is alive and the defenders have no units at all.
            BattleUnitsMenager.attackerUnits.Add(Unit());
            BattleTurnControl.playerFaction = BattleTurnControl.defenderFaction;
            battle.FindWinner(true);
            Assert.Equal(BattleWinner.DEFENDER, BattleGlobal.battleResults);

            BattleTurnControl.playerFaction = BattleTurnControl.attackerFaction;
            battle.FindWinner(true);
            Assert.Equal(BattleWinner.ATTACKER, BattleGlobal.battleResults);
        }

        [Fact]
        public void TheStartSpellsOfAnAttackerOnATileFaceADefenderWithNone()
        {
            // The static armies are saved so the finally block can restore them for later tests.
            WorldArmyData attacker = BattleUnitsMenager.attacker, defender = BattleUnitsMenager.defender;
            // Only the attacker is put on a tile with a plane, while the defender army has no
            // tile; the test passes when the coroutine runs to its end without throwing.
            WorldTileData tile = new WorldTileData(new WorldTileData()) { plane = new WorldPlaneData() };
            BattleUnitsMenager.attacker = new WorldArmyData { Tile = tile };
            BattleUnitsMenager.defender = new WorldArmyData();
            try
            {
                // The coroutine is driven by hand with MoveNext until it finishes, since no Unity
                // frame loop runs it here.
                System.Collections.IEnumerator routine = battle.CastStartSpells();
                while (routine.MoveNext()) { }
            }
            finally
            {
                BattleUnitsMenager.attacker = attacker;
                BattleUnitsMenager.defender = defender;
            }
        }

        [Fact]
        public void ACitysMeleeDefendersCountAmongItsKillersOnceTheWallIsBreached()
        {
            WorldArmyData attacker = BattleUnitsMenager.attacker, defender = BattleUnitsMenager.defender;
            if (Singleton<WorldCombatManager>.Me == null) new GameObject("combat").AddComponent<WorldCombatManager>();
            bool automatic = Singleton<WorldCombatManager>.Me.automatic;
            // Both armies get the test factions and the defender's faction is current, so the AI
            // below plans for the city's defenders.
            BattleUnitsMenager.attacker = new WorldArmyData { faction = BattleTurnControl.attackerFaction };
            BattleUnitsMenager.defender = new WorldArmyData { faction = BattleTurnControl.defenderFaction };
            BattleTurnControl.currentFaction = BattleTurnControl.defenderFaction;
            // A city defence with the wall breached, under automatic combat, is the case under
            // test; all three settings are reset in the finally block.
            BattleGlobal.isDefendCityBattle = true;
            BattleGlobal.wallBreached = true;
            Singleton<WorldCombatManager>.Me.automatic = true;
            BattleUnit guard = Unit(), foe = Unit();
            // The guard stands on a tile at x 0 and the foe on one at x 1, next to it.
            guard.position = new BattlePosition(guard, new GameObject("tile").AddComponent<BattleTile>());
            BattleTile beside = new GameObject("tile").AddComponent<BattleTile>();
            beside.x = 1;
            foe.position = new BattlePosition(foe, beside);
            // An attack bonus of 100, a 100-damage die, a foe with one hit point and 5000 movement
            // points leave no doubt that the guard can reach the foe and kill it in one blow.
            guard.Stats.attacks.Add(new Attack { attackType = AttackType.MeleeNormal, attackBonus = 100, criticalRange = 20, criticalMultiplier = 2, diceList = Make.Dice(100, DamageType.Slashing, WeaponType.Mundane) });
            guard.CurrentMovementPoints = 5000;
            foe.Stats.hitPoints = 1;
            BattleUnitsMenager.defenderUnits.Add(guard);
            BattleUnitsMenager.attackerUnits.Add(foe);
            BattleAI ai = new GameObject("ai").AddComponent<BattleAI>();
            ai.currentAIFaction = BattleTurnControl.defenderFaction;
            try
            {
                // RefreshOHKOTargets must report that a one-hit kill exists, and the foe's list of
                // units that can kill it must begin with the guard.
                Assert.True(ai.RefreshOHKOTargets());
                Assert.Same(guard, foe.unitsThatCanKillMe[0].attacker);
            }
            finally
            {
                BattleUnitsMenager.attacker = attacker;
                BattleUnitsMenager.defender = defender;
                BattleGlobal.isDefendCityBattle = false;
                BattleGlobal.wallBreached = false;
                Singleton<WorldCombatManager>.Me.automatic = automatic;
            }
        }

        [Fact]
        public void ASpellcastingFeatureCastsAtTheEnemiesOfTheSideWhoseTurnStarts()
        {
            // BattleGlobal.me, BattleGlobal.ai and the tactical spell dictionary are statics the
            // feature uses while it casts, so each is saved here and restored in the finally
            // block.
            BattleGlobal before = BattleGlobal.me;
            BattleAI ai = BattleGlobal.ai;
            Dictionary<int, TacticalSpell> spells = SpellManager.tacticalSpellDictionary;
            if (Singleton<WorldCombatManager>.Me == null) new GameObject("combat").AddComponent<WorldCombatManager>();
            SpellcastingFeature feature = new GameObject("feature").AddComponent<SpellcastingFeature>();
            feature.range = 3;
            feature.particlesRoot = feature.transform;
            feature.particlesToSpawn = new GameObject("particles");
            // Three tiles in a row, linked both ways: the feature's tile in the middle, a friendly
            // attacker on the left and a defender on the right, both within the range of 3.
            feature.tile = new GameObject("tile").AddComponent<BattleTile>();
            feature.tile.left = new GameObject("tile").AddComponent<BattleTile>();
            feature.tile.right = new GameObject("tile").AddComponent<BattleTile>();
            feature.tile.left.right = feature.tile.right.left = feature.tile;
            BattleUnit own = feature.tile.left.unit = Unit(), enemy = feature.tile.right.unit = Unit();
            BattleUnitsMenager.attackerUnits.Add(own);
            BattleUnitsMenager.defenderUnits.Add(enemy);
            // It is the attacker's turn, so the defender on the right is the enemy.
            BattleTurnControl.currentFaction = BattleTurnControl.attackerFaction;
            BattleGlobal.me = battle;
            BattleGlobal.ai = new GameObject("ai").AddComponent<BattleAI>();
            // The dictionary holds just one spell, under the feature's own spellID, with no
            // effects or visuals and a character value of 1, so the only mark of a cast is
            // enchantmentsCharacter becoming 1 on the target.
            SpellManager.tacticalSpellDictionary = new Dictionary<int, TacticalSpell> { { feature.spellID, new TacticalSpell { effects = new List<SpellEffect>(), spellVisualType = VisualType.None, character = 1 } } };
            try
            {
                System.Collections.IEnumerator routine = feature.OnTurnStart();
                while (routine.MoveNext()) { }

                // The enemy received the spell and the friendly unit did not.
                Assert.Equal(1, enemy.enchantmentsCharacter);
                Assert.Equal(0, own.enchantmentsCharacter);
            }
            finally
            {
                SpellManager.tacticalSpellDictionary = spells;
                BattleGlobal.me = before;
                BattleGlobal.ai = ai;
            }
        }

        [Fact]
        public void DefendersShareTheFallensYieldScaledByTheSquadThatStarted()
        {
            // The fallen attacker yields 100 and fought with 3 of its 4 possible figures; the
            // expected 75 equals 100 × 3 / 4.
            BattleUnitsMenager.attackerDefeatedUnits.Add(Fallen(100, 2, 3, 4));
            BattleUnit a = Unit(), b = Unit();
            BattleUnitsMenager.defenderUnits.AddRange(new[] { a, b });
            BattleGlobal.battleResults = BattleWinner.DEFENDER;

            battle.CalculateExperience();

            // Each of the two standing defenders receives the full 75, not half of it.
            Assert.Equal(75f, BattleGlobal.lastExperienceGained);
            Assert.Equal(75, a.Stats.experience);
            Assert.Equal(75, b.Stats.experience);
        }

        [Fact]
        public void OnlyAttackersThatCanStillLevelShareTheReward()
        {
            // A fallen defender with a 1000 yield and a full squad of 1, so the whole 1000 is
            // awarded.
            BattleUnitsMenager.defenderDefeatedUnits.Add(Fallen(1000, 1, 1, 1));
            BattleUnit capped = Unit(level: 6), fresh = Unit();
            BattleUnitsMenager.attackerUnits.AddRange(new[] { capped, fresh });
            BattleGlobal.battleResults = BattleWinner.ATTACKER;

            battle.CalculateExperience();

            Assert.Equal(1000f, BattleGlobal.lastExperienceGained);
            // The level-1 unit reaches level 2 with the 1000 points, while the unit already at
            // level 6 gets no experience at all.
            Assert.Equal(2, fresh.Stats.level);
            Assert.Equal(0, capped.Stats.totalExperience);
        }

        /// <summary>
        /// A summoning that the battle's flag forbids summons nothing, yet finishes its part, so the
        /// spell's resolution that waits for its effects goes on.
        /// </summary>
        [Fact]
        public void ASummoningTheBattleForbidsStillFinishes()
        {
            BattleGlobal before = BattleGlobal.me;
            BattleGlobal.me = battle;
            // Setting combatFlags[1] to 1 is what forbids the summoning here; it and
            // BattleGlobal.me are reset afterwards.
            battle.combatFlags[1] = 1;
            SpellManager.activeEffectCounter = 0;
            try
            {
                SummoningEffect summoning = new SummoningEffect();
                // StartApplying runs before Apply, and the counter must be back at 0 once Apply
                // has run out, even though nothing was summoned and the tile is null.
                summoning.StartApplying();
                System.Collections.IEnumerator apply = summoning.Apply((BattleTile)null);
                while (apply.MoveNext()) { }

                Assert.Equal(0, SpellManager.activeEffectCounter);
            }
            finally
            {
                battle.combatFlags[1] = 0;
                BattleGlobal.me = before;
            }
        }

        [Fact]
        public void ExperienceLevelsUpAtLevelTimesAThousandUpToFiveLevelsAboveTheStart()
        {
            D20Stats s = Make.Unit().stats;
            // From level 1, 3500 points pay 1000 for level 2 and 2000 for level 3, leaving 500;
            // level 4 would need 3000 more.
            s.ReceiveExperience(3500, null);
            Assert.Equal(3, s.level);
            Assert.Equal(500, s.experience);

            D20Stats veteran = Make.Unit().stats;
            // A million points stop at level 6, five above the starting level 1.
            veteran.ReceiveExperience(1000000, null);
            Assert.Equal(6, veteran.level);
        }

        /// <summary>
        /// The battle's fallen raised as undead for an army on a tile with a free tile beside it,
        /// every fallen rising (the chance is one): the army's free slots, then a new army beside it.
        /// </summary>
        static WorldArmyData RaiseUndead(int freeSlots, params BattleUnit[] fallen)
        {
            // The army manager, an empty DLC list, AI squad constants and a single MELEE unit
            // template are set up so that a new army can be built for undead that do not fit.
            if (Singleton<WorldArmyManager>.Me == null) new GameObject("armies").AddComponent<WorldArmyManager>();
            DLCManager.Init(new List<DLCType>());
            if (AIConstants.Other == null)
                AIConstants.Other = new AIOtherConstants { armySquadInfos = System.Enum.GetValues<AIArmyType>().Select(t => new AIArmySquadInfo { armyType = t, availableUnitTypes = new[] { AIUnitType.MELEE } }).ToList() };
            WorldUnitData template = Make.Unit();
            template.template.AITypes = new List<AIUnitType> { AIUnitType.MELEE };
            Singleton<WorldArmyManager>.Me.unitsTemplate = new Dictionary<int, WorldUnitTemplate> { { 0, template.template } };
            WorldPlaneData plane = new WorldPlaneData();
            WorldTileData tile = new WorldTileData(new WorldTileData(0, 0, false) { plane = plane });
            WorldTileData beside = new WorldTileData(new WorldTileData(1, 0, false) { plane = plane });
            // Every neighbour of the army's tile except the right one points back to the tile
            // itself, so the tile at x 1 is the only other place beside it.
            tile.left = tile.upLeft = tile.up = tile.upRight = tile.downRight = tile.down = tile.downLeft = tile;
            tile.right = beside;
            WorldArmyData army = new WorldArmyData { faction = Make.Faction(), Tile = tile };
            army.units.Add(Make.Unit());
            // Capacity is the one existing unit plus freeSlots, so exactly freeSlots fallen units
            // fit in the army.
            army.capacity = army.units.Count + freeSlots;
            if (Constants.Other == null) Constants.Other = new OtherConsts();
            // The undead chance is forced to 1 so every fallen unit rises, and the old value is
            // restored even if the call throws.
            float chance = Constants.Other.createUndeadChance;
            Constants.Other.createUndeadChance = 1f;
            try
            {
                // CreateUndead is private, so it is invoked through reflection with the army and a
                // new list holding the fallen.
                typeof(BattleGlobal).GetMethod("CreateUndead", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(battle, new object[] { army, new List<BattleUnit>(fallen) });
            }
            finally
            {
                Constants.Other.createUndeadChance = chance;
            }
            return army;
        }

        [Fact]
        public void UndeadThatFillTheFreeSlotsExactlyMakeNoArmyBeside()
        {
            BattleUnit a = Unit(false), b = Unit(false);
            // Two free slots and two fallen: both join the army and no army appears on the tile
            // beside it.
            WorldArmyData army = RaiseUndead(2, a, b);

            Assert.Same(army, a.worldUnit.army);
            Assert.Same(army, b.worldUnit.army);
            Assert.Null(army.Tile.right.army);
        }

        [Fact]
        public void UndeadBeyondTheFreeSlotsBelongToTheArmyBeside()
        {
            BattleUnit a = Unit(false), b = Unit(false);
            // One free slot and two fallen: the first joins the army, and the second becomes the
            // only unit of a new army on the tile to the right.
            WorldArmyData army = RaiseUndead(1, a, b);

            Assert.Same(army, a.worldUnit.army);
            WorldArmyData beside = army.Tile.right.army;
            Assert.Equal(new[] { b.worldUnit }, beside.units);
            Assert.Same(beside, b.worldUnit.army);
        }

        [Fact]
        public void ACloneSpellWithNoFreeTileBesideItsTargetStillFinishes()
        {
            if (BattleGlobal.unitsMenager == null) BattleGlobal.unitsMenager = battle.gameObject.AddComponent<BattleUnitsMenager>();
            BattleTile target = new GameObject("tile").AddComponent<BattleTile>();
            BattleTile blocked = new GameObject("tile").AddComponent<BattleTile>();
            target.graphNode = new Pathfinding.Node();
            // The target's only neighbour is an unwalkable tile, so there is nowhere to place a
            // clone.
            blocked.graphNode = new Pathfinding.Node { walkable = false };
            blocked.x = 1;
            target.right = blocked;
            blocked.left = target;
            target.unit = Unit();
            BattleUnitsMenager.attackerUnits.Add(target.unit);
            // The counter starts at 1 as if this effect were pending, and it must drop to 0 after
            // Apply finishes even though no clone was placed.
            SpellManager.activeEffectCounter = 1;

            System.Collections.IEnumerator routine = new CloneUnitEffect().Apply(target);
            while (routine.MoveNext()) { }

            Assert.Equal(0, SpellManager.activeEffectCounter);
        }
    }
}
