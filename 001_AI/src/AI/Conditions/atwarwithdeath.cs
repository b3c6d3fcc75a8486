/*
 * Condition node that passes when the current faction is at war with a sorcerer lord whose tiers
 * entry at index 1 is 7 or more, or whose race is UNHALLOWED.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarWithDeath : BaseCondition
    {
        public AtWarWithDeath()
        {
            this.Type = ConditionType.AtWarWithDeath;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            // Race only counts for sorcerer keys, since the || sits inside the IsSorcerer
            // conjunction.
            this.res = ((WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Any(a => a.Value.AtWar && a.Key.IsSorcerer && ((a.Key as WorldSorcererLord)
                .tiers[1] >= 7 || a.Key.race == FactionRace.UNHALLOWED)));
            if (this.res)
            {
                base.Execute(result);
            }
            return this.res;
        }
    }
}
