/*
 * Passes when the current faction's tax rate is at least 0.5, the bound included; the base Execute
 * is called only on a pass.
 */
using System;

namespace AI.Conditions
{
    [Serializable]
    public class Tax05 : BaseCondition
    {
        public Tax05()
        {
            Type = ConditionType.Tax05;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            res = (WorldTurnManager.currentFaction as WorldSorcererLord).taxRate >= .5f;
            if (res) base.Execute(result);
            return res;
        }
    }
}
