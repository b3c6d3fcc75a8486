/*
 * Placeholder condition titled Empty that always fails and never writes res or calls the base
 * Execute.
 */
using System;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class EmptyConditionNode : BaseCondition
    {
        public EmptyConditionNode()
        {
            Title = "Empty";
            Type = ConditionType.Empty;
        }

        public override bool Execute(DecisionGraphResult result)
        {
            return false;
        }
    }
}
