/*
 * Condition node that passes when an at-war sorcerer lord has a global enchantment whose
 * managedSpells contains that same lord as a key, rather than the current faction.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarPositiveOnSelf : BaseCondition
    {
        public AtWarPositiveOnSelf()
        {
            this.Type = ConditionType.AtWarPositiveOnSelf;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            // The IsSorcerer test precedes the cast, so && guards it.
            this.res = ((WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Any(a => a.Value.AtWar && a.Key.IsSorcerer && ((a.Key as WorldSorcererLord).globalPlayerEnchantments.Any(b => b.managedSpells.ContainsKey((a.Key as WorldSorcererLord))))));
            if (this.res)
            {
                base.Execute(result);
            }
            return this.res;
        }
    }
}
