using System.Collections;
using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>
    /// Whom the battle's AI goes for: a confused unit, and the AI's units in the safe phase. The
    /// units that strike here may not strike (dazed, or making no attacks), so that the test sees
    /// whom each goes for without the models and animations of a blow.
    /// </summary>
    [Collection("Game")]
    public class BattleAITargetTests : System.IDisposable
    {
        readonly BattleGUI gui = BattleGlobal.battleGUI;
        readonly BattleGlobal before = BattleGlobal.me;
        readonly WorldFaction lord = new WorldFaction(Color.red, FactionRace.HIGH_MEN), player = Make.Faction();
        readonly BattleTile[,] board = new BattleTile[16, 16];
        readonly BattleAI ai = new GameObject("ai").AddComponent<BattleAI>();

        public BattleAITargetTests()
        {
            if (Singleton<WorldCombatManager>.Me == null) new GameObject("combat").AddComponent<WorldCombatManager>();
            // The battle of an open field and its panel, asleep: a blow refreshes the unit panel.
            GameObject scene = new GameObject("battle");
            scene.SetActive(false);
            BattleGlobal.me = scene.AddComponent<BattleGlobal>();
            BattleGlobal.me.walls = new List<BattleUnit>();
            BattleGlobal.me.gates = new List<BattleUnit>();
            BattleGlobal.battleGUI = scene.AddComponent<BattleGUI>();
            BattleGlobal.battleGUI.rightMiniPanel = scene.AddComponent<UnitMiniPanel>();
            BattleGlobal.isBattleNow = true;
            BattleGlobal.isCustomBattle = false;
            BattleGlobal.isDefendCityBattle = false;
            BattleTurnControl.currentFaction = lord;
            BattleTurnControl.playerFaction = player;
            BattleUnitsMenager.attacker = new WorldArmyData { faction = lord };
            BattleUnitsMenager.defender = new WorldArmyData { faction = player };
            BattleUnitsMenager.attackerUnits = new List<BattleUnit>();
            BattleUnitsMenager.defenderUnits = new List<BattleUnit>();
            BattleUnitsMenager.attackerDefeatedUnits = new List<BattleUnit>();
            BattleUnitsMenager.defenderDefeatedUnits = new List<BattleUnit>();
            ai.currentAIFaction = lord;
            UnityEngine.Random.InitState(1);
            for (int x = 0; x < 16; x++)
                for (int y = 0; y < 16; y++)
                    board[x, y] = new GameObject("tile").AddComponent<BattleTile>();
            for (int x = 0; x < 16; x++)
                for (int y = 0; y < 16; y++)
                {
                    BattleTile t = board[x, y];
                    t.x = x;
                    t.y = y;
                    t.graphNode = new Pathfinding.Node();
                    t.left = At(x - 1, y); t.right = At(x + 1, y); t.up = At(x, y + 1); t.down = At(x, y - 1);
                    t.upLeft = At(x - 1, y + 1); t.upRight = At(x + 1, y + 1); t.downLeft = At(x - 1, y - 1); t.downRight = At(x + 1, y - 1);
                }
        }

        public void Dispose()
        {
            BattleGlobal.battleGUI = gui;
            BattleGlobal.me = before;
            BattleGlobal.isBattleNow = false;
        }

        BattleTile At(int x, int y)
        {
            return x < 0 || y < 0 || x > 15 || y > 15 ? null : board[x, y];
        }

        /// <summary>A unit of the lord's (attacking) or the player's side on the tile, with one melee or ranged attack.</summary>
        BattleUnit Unit(bool lords, int x, int y, bool ranged = false, int movement = 0)
        {
            BattleUnit u = new GameObject("unit").AddComponent<BattleUnit>();
            u.worldUnit = Make.Unit(Make.Stats(), lords ? lord : player);
            u.speedInfo = u.gameObject.AddComponent<UnitSpeedInfo>();
            u.Stats.hitPoints = 10;
            u.Stats.currentAmmo = 10;
            u.Stats.attacks.Add(new Attack { attackType = ranged ? AttackType.RangedNormal : AttackType.MeleeNormal, attackBonus = 100, criticalRange = 20, criticalMultiplier = 2, diceList = Make.Dice(5, DamageType.Piercing, WeaponType.Mundane) });
            u.position = new BattlePosition(u, board[x, y]);
            u.CurrentMovementPoints = movement;
            (lords ? BattleUnitsMenager.attackerUnits : BattleUnitsMenager.defenderUnits).Add(u);
            return u;
        }

        void SafePhase(float aggressivePassive)
        {
            lord.AIStats = new AIFactionStats { baseSliders = new Dictionary<AIBaseSliderType, AIBaseSlider> { { AIBaseSliderType.AGGRESIVE_PASSIVE, new AIBaseSlider { type = AIBaseSliderType.AGGRESIVE_PASSIVE, value = aggressivePassive } } } };
            ai.enemies = BattleUnitsMenager.GetOppositeUnits(lord);
            IEnumerator routine = ai.SafePhase();
            while (routine.MoveNext()) { }
        }

        /// <summary>A confused unit alone on its side, facing an invisible foe, has no one to strike.</summary>
        [Fact]
        public void AConfusedUnitThatSeesNoOtherUnitDoesNothing()
        {
            BattleUnit confused = Unit(true, 7, 2, movement: 4000);
            Unit(false, 7, 13).isInvisible = true;

            IEnumerator routine = ai.ConfusedMovement(confused);
            while (routine.MoveNext()) { }

            Assert.True(confused.cantDoAnythingElse);
        }

        /// <summary>
        /// A dazed melee unit of the lord's at 7,0; two allies fight foes at 7,11 and 7,3 (the far
        /// one listed first), each foe with another beside it: an aggressive lord's unit goes for
        /// the foe beside the nearer melee, not the far one.
        /// </summary>
        [Fact]
        public void AnAggressiveLordsUnitHelpsTheNearestMelee()
        {
            Unit(true, 7, 10);
            Unit(true, 7, 2);
            BattleUnit helper = Unit(true, 7, 0, movement: 12000);
            helper.Stats.localFlags[(int)StatsLocalFlags.Dazed] = 1;
            Unit(false, 7, 11);
            BattleUnit far = Unit(false, 8, 12);
            Unit(false, 7, 3);
            BattleUnit near = Unit(false, 8, 4);

            SafePhase(-100);

            Assert.Same(helper.position.Tile, near.target);
            Assert.Null(far.target);
        }

        /// <summary>
        /// A dazed melee unit of the lord's at 7,0; two ranged allies at 7,10 and 7,2 (the far one
        /// listed first), each beset by a foe: a passive lord's unit goes for the foe of the nearer.
        /// </summary>
        [Fact]
        public void APassiveLordsUnitProtectsTheNearestThreatenedRangedAlly()
        {
            Unit(true, 7, 10, ranged: true);
            Unit(true, 7, 2, ranged: true);
            BattleUnit helper = Unit(true, 7, 0, movement: 12000);
            helper.Stats.localFlags[(int)StatsLocalFlags.Dazed] = 1;
            BattleUnit far = Unit(false, 7, 11, movement: 2000);
            BattleUnit near = Unit(false, 7, 3, movement: 2000);
            far.RefreshEnemiesInSight();
            near.RefreshEnemiesInSight();

            SafePhase(100);

            Assert.Same(helper.position.Tile, near.target);
            Assert.Null(far.target);
        }

        /// <summary>
        /// A ranged unit of the lord's (that may not strike) goes for the weaker of two foes; that
        /// foe falls; in the next turn it goes for the one still standing, not the fallen.
        /// </summary>
        [Fact]
        public void TheSafePhaseOfALaterTurnForgetsAFallenFoe()
        {
            BattleUnit archer = Unit(true, 7, 0, ranged: true, movement: 4000);
            archer.Stats.localFlags[(int)StatsLocalFlags.CannotAttack] = 1;
            BattleUnit weak = Unit(false, 3, 13), strong = Unit(false, 11, 13);
            weak.Stats.hitPoints = 1;
            strong.Stats.hitPoints = 100;
            SafePhase(0);
            Assert.Same(archer.position.Tile, weak.target);

            // The weak foe falls and leaves the field; the archer's next turn starts.
            weak.Stats.hitPoints = 0;
            weak.Stats.squadCount = 0;
            weak.position.Tile.unit = null;
            BattleUnitsMenager.defenderUnits.Remove(weak);
            BattleUnitsMenager.defenderDefeatedUnits.Add(weak);
            archer.CurrentMovementPoints = 4000;
            SafePhase(0);

            Assert.Same(archer.position.Tile, strong.target);
        }
    }
}
