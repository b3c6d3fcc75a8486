/*
 * Passes when any city of the current faction has a building of type PANTHEON; the base Execute
 * runs only on a pass.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
    [Serializable]
    public class HasAtLeastParthenon : BaseCondition
    {
        public HasAtLeastParthenon()
        {
            Type = ConditionType.HasAtLeastParthenon;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            res = WorldTurnManager.currentFaction.cities.Any(a => a.buildings.Any(b => b.type == WFCityBuildingType.PANTHEON));
            if (res) base.Execute(result);
            return res;
        }
    }
}
