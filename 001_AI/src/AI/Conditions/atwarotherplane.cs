/*
 * Condition node that walks every enemy at war with the current sorcerer lord and every plane in
 * WorldUniverse.planes. It passes on the first enemy and plane pair that meets either count test
 * below.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarOtherPlane : BaseCondition
    {
        public AtWarOtherPlane()
        {
            this.Type = ConditionType.AtWarOtherPlane;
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
                    // Multiplying out, the first test holds when the plane's listed armies are at
                    // most five times the total army count (2 on the plane and 4 in total: 0.2 <=
                    // 2.0). The second holds when the plane's cities are at least five times it.
                    if (enemy.armiesForAI[plane.type].Count / 10.0f <= enemy.armies.Count / 2.0f ||
                        enemy.citiesForAI[plane.type].Count / 10.0f >= enemy.armies.Count / 2.0f)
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
