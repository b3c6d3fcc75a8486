/*
 * Condition node that passes when some faction in the current faction's diplomacy stats averages
 * more than 8 men per city.
 */
using System;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarStrongCities : BaseCondition
    {
        public AtWarStrongCities()
        {
            this.Type = ConditionType.AtWarStrongCities;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            var cityPow = 0.0f;
            foreach(var stat in WorldTurnManager.currentFaction.AIStats.diplomacyStats)
            {
                // A faction is skipped only when it was never met and is not at war, so a met
                // faction at peace is still checked.
                if (!stat.Value.everMet && !stat.Value.AtWar) continue;
                cityPow = 0;
                foreach(var city in stat.Key.cities)
                {
                    cityPow += city.MenCount;
                }
                // With no cities this is 0/0, a float NaN, and NaN > 8 is false. Example: 3 cities
                // of 9 men average 9 and pass.
                cityPow /= stat.Key.cities.Count;
                if (cityPow > 8)
                {
                    base.Execute(result);
                    return true;
                }
            }
            return false;
        }
    }
}
