/*
 * Condition node that passes when the game has an AIR plane and some enemy at war with the current
 * sorcerer lord has its armies or cities weighted toward that plane. Enemies are checked one by
 * one until one qualifies.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarEnemyOnAir : BaseCondition
    {
        public AtWarEnemyOnAir()
        {
            this.Type = ConditionType.AtWarEnemyOnAir;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            // With no AIR plane in WorldUniverse.planes, the check fails before any enemy is
            // looked at.
            if (!WorldUniverse.planes.Any(a => a.type == PlaneType.AIR))
                return false;
            var enemies = (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Values.Where(a => a.AtWar).Select(b => b.owner).ToList();
            if (enemies.Count == 0)
                return false;
            var myTeam = WorldTurnManager.currentFaction as WorldSorcererLord;
            foreach (var enemy in enemies)
            {
                if (enemy == myTeam) continue;
                // Both sides are halved, so this reduces to AIR armies at least the total army
                // count, or AIR cities at least the total army count. An enemy with 0 armies
                // passes, since 0 >= 0.
                if (enemy.armiesForAI[PlaneType.AIR].Count / 2.0f >= enemy.armies.Count / 2.0f ||
                    enemy.citiesForAI[PlaneType.AIR].Count / 2.0f >= enemy.armies.Count / 2.0f)
                {
                    base.Execute(result);
                    return true;
                }
            }
            return false;
        }
    }
}
