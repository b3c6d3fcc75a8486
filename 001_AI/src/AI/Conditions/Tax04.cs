/*
 * Passes when the current faction's tax rate is 0.4 or higher, with 0.4 itself passing; the base
 * Execute runs only then.
 */
using System;

namespace AI.Conditions
{
    [Serializable]
    public class Tax04 : BaseCondition
    {
        public Tax04()
        {
            Type = ConditionType.Tax04;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            res = (WorldTurnManager.currentFaction as WorldSorcererLord).taxRate >= .4f;
            if (res) base.Execute(result);
            return res;
        }
    }
}
