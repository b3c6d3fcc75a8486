/*
 * Passes when the current faction's StrengthPlace equals the last index of Sorcerers, for example
 * place 3 when there are four sorcerers; the base Execute runs only then.
 */
using System;

namespace AI.Conditions
{
    [Serializable]
    public class IsWeakest : BaseCondition
    {
        public IsWeakest()
        {
            Type = ConditionType.IsWeakest;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            res = (WorldTurnManager.currentFaction as WorldSorcererLord).StrengthPlace == WorldTurnManager.Sorcerers.Count - 1; 
            if (res) base.Execute(result);
            return res;
        }
    }
}
