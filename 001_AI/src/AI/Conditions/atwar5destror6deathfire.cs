/*
 * Condition node that passes when the current faction is at war with a sorcerer lord that meets
 * any one of three tier thresholds, and calls the base Execute only then.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWar5DestrOr6DeathFire : BaseCondition
    {
        public AtWar5DestrOr6DeathFire()
        {
            this.Type = ConditionType.AtWar5DestrOr6DeathFire;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            // The thresholds are index 8 at 5 or more, or index 4 or index 1 at 6 or more. The
            // current faction must be a WorldSorcererLord, or the as cast gives null and this line
            // throws.
            this.res = ((WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Any(a => a.Value.AtWar && a.Key.IsSorcerer && ((a.Key as WorldSorcererLord)
                .tiers[8] >= 5 || (a.Key as WorldSorcererLord).tiers[4] >= 6 || (a.Key as WorldSorcererLord).tiers[1] >= 6)));
            if (this.res)
            {
                base.Execute(result);
            }
            return this.res;
        }
    }
}
