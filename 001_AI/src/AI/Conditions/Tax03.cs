/*
 * Passes when the current faction's tax rate reaches 0.3 or more; only a pass calls the base
 * Execute.
 */
using System;

namespace AI.Conditions
{
    [Serializable]
    public class Tax03 : BaseCondition
    {
        public Tax03()
        {
            Type = ConditionType.Tax03;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            res = (WorldTurnManager.currentFaction as WorldSorcererLord).taxRate >= .3f;
            if (res) base.Execute(result);
            return res;
        }
    }
}
