/*
 * Passes when the current faction's tax rate is at least 0.1, with the bound included; the base
 * Execute runs only on a pass.
 */
using System;

namespace AI.Conditions
{
    [Serializable]
    public class Tax01 : BaseCondition
    {
        public Tax01()
        {
            Type = ConditionType.Tax01;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            res = (WorldTurnManager.currentFaction as WorldSorcererLord).taxRate >= .1f;
            if (res) base.Execute(result);
            return res;
        }
    }
}
