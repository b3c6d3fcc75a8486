/*
 * Condition node that passes when the current faction's AI stats report that it is at war. It
 * stores that in res and runs the base Execute only on a pass.
 */
using System;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWar : BaseCondition
    {
        public AtWar()
        {
            this.Type = ConditionType.AtWar;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            this.res = WorldTurnManager.currentFaction.AIStats.AtWar;
            if (this.res)
            {
                base.Execute(result);
            }
            return this.res;
        }
    }
}
