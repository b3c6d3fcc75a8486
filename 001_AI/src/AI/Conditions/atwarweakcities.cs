/*
 * Condition node that passes when some faction that was met by, or is at war with, the current
 * faction holds at least 5 cities averaging 8 men or fewer each.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarWeakCities : BaseCondition
    {
        public AtWarWeakCities()
        {
            this.Type = ConditionType.AtWarWeakCities;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            var cityPow = 0.0f;
            foreach (var stat in WorldTurnManager.currentFaction.AIStats.diplomacyStats)
            {
                if (!stat.Value.everMet && !stat.Value.AtWar) continue;
                // Factions with fewer than 5 cities are skipped, which also keeps the division
                // below off zero.
                if (stat.Key.cities.Count < 5) continue;
                cityPow = 0;
                foreach (var city in stat.Key.cities)
                {
                    cityPow += city.MenCount;
                }
                cityPow /= stat.Key.cities.Count;
                // Example: 5 cities totalling 40 men average exactly 8 and pass, while 41 men
                // average 8.2 and do not.
                if (cityPow <= 8)
                {
                    base.Execute(result);
                    return true;
                }
            }
            return false;
        }
    }
}
