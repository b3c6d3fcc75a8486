/*
 * Passes when the current faction's race is UNHALLOWED, and calls the base Execute only in that
 * case.
 */
using System;

namespace AI.Conditions
{
    [Serializable]
    public class IsUnhallowed : BaseCondition
    {
        public IsUnhallowed()
        {
            Type = ConditionType.IsUnhallowed;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            res = WorldTurnManager.currentFaction.race == FactionRace.UNHALLOWED;
            if (res) base.Execute(result);
            return res;
        }
    }
}
