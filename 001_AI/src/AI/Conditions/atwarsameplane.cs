/*
 * Condition node that checks each enemy at war with the current sorcerer lord against each plane
 * in WorldUniverse.planes. It passes on the first plane holding enough of that enemy's presence
 * and runs the base Execute then.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarSamePlane : BaseCondition
    {
        public AtWarSamePlane()
        {
            this.Type = ConditionType.AtWarSamePlane;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            var enemies = (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Values.Where(a => a.AtWar).Select(b => b.owner).ToList();
            if (enemies.Count == 0)
                return false;
            var myTeam = WorldTurnManager.currentFaction as WorldSorcererLord;
            foreach (var enemy in enemies)
            {
                if (enemy == myTeam) continue;
                foreach (var plane in WorldUniverse.planes)
                {
                    // Halving both sides cancels out, so this asks whether the plane's armies, or
                    // its cities, number at least the enemy's total armies. For an enemy with 3
                    // armies, 3 on the plane passes and 2 does not, unless 3 or more cities are
                    // there.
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
