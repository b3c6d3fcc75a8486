/*
 * Passes when the farmers of all the current faction's cities, taken together, are at least a
 * quarter of their combined men.
 */
using System;

namespace AI.Conditions
{
    [Serializable]
    public class Farmers25 : BaseCondition
    {
        public Farmers25()
        {
            Type = ConditionType.Farmers25;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            var farmCount = 0;
            var menCount = 0;
            
            foreach (var city in WorldTurnManager.currentFaction.cities)
            {
                farmCount += city.farmerCount;
                menCount += city.MenCount;
            }

            var value = farmCount / (float) menCount;
            
            // For example, 50 of 200 gives exactly 0.25 and passes, because the comparison is
            // inclusive; 49 of 200 fails.
            res = value >= 25f / 100;
            if (res) base.Execute(result);
            return res;
        }
    }
}
