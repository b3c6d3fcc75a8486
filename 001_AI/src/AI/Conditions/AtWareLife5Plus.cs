/*
 * Condition node that passes when the current faction is at war with any sorcerer lord whose tiers
 * entry at index 0 is 5 or more. Only on a pass does it hand result to the base Execute.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWareLife5Plus : BaseCondition
    {
        public AtWareLife5Plus()
        {
            this.Type = ConditionType.AtWareLife5Plus;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            // IsSorcerer is tested before the cast, so && keeps a non-sorcerer key from being
            // cast.
            this.res = ((WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Any(a => a.Value.AtWar && a.Key.IsSorcerer && ((a.Key as WorldSorcererLord)
                .tiers[0] >= 5)));
            if (this.res)
            {
                base.Execute(result);
            }
            return this.res;
        }
    }
}
