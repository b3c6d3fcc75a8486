/*
 * Condition node like AtWarSamePlane, but limited to enemies at war with the current sorcerer lord
 * whose strength is at least 2.5 times its own. The strength filter is applied while the enemy
 * list is built. Each remaining enemy is then matched against every plane.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarSamePlaneEnemyIsStronger : BaseCondition
    {
        public AtWarSamePlaneEnemyIsStronger()
        {
            this.Type = ConditionType.AtWarSamePlaneEnemyIsStronger;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            // Example: with its own strength at 40, the current faction keeps only enemies of
            // strength 100 or more. With its own strength at 0, every at-war enemy qualifies.
            var enemies = (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Values
                .Where(a => a.AtWar && a.owner.GetSorcererStrength() >= (WorldTurnManager.currentFaction as WorldSorcererLord).GetSorcererStrength() * 2.5f).Select(b => b.owner).ToList();
            if (enemies.Count == 0)
                return false;
            var myTeam = WorldTurnManager.currentFaction as WorldSorcererLord;
            foreach (var enemy in enemies)
            {
                if (enemy == myTeam) continue;
                foreach (var plane in WorldUniverse.planes)
                {
                    // This reduces to plane armies, or plane cities, at least the enemy's total
                    // army count.
                    if (enemy.armiesForAI[plane.type].Count / 2.0f >= enemy.armies.Count / 2.0f ||
                        enemy.citiesForAI[plane.type].Count / 2.0f >= enemy.armies.Count / 2.0f)
                    {
                        base.Execute(result);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
