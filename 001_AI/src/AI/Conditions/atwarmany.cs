/*
 * Condition node that passes when the current faction's AI stats count more than one war, meaning
 * two or more at once. The result goes to res, and a pass runs the base Execute.
 */
using System;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarMany : BaseCondition
    {
        public AtWarMany()
        {
            this.Type = ConditionType.AtWarMany;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            this.res = WorldTurnManager.currentFaction.AIStats.AtWarCount > 1;
            if (this.res)
            {
                base.Execute(result);
            }
            return this.res;
        }
    }
}
