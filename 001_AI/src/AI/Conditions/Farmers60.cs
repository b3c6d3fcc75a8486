/*
 * Passes when at least 60% of the men in the current faction's cities, counted together, are
 * farmers.
 */
using System;

namespace AI.Conditions
{
    [Serializable]
    public class Farmers60 : BaseCondition
    {
        public Farmers60()
        {
            Type = ConditionType.Farmers60;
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
            
            // For example, 130 farmers among 200 men gives 0.65 and passes; 110 gives 0.55 and
            // fails.
            res = value >= .6f;
            if (res) base.Execute(result);
            
            return res;
        }
    }
}
