/*
 * Condition node that passes when an at-war sorcerer lord holds a global enchantment whose
 * managedSpells is keyed by the current faction. It runs the base Execute only then.
 */
using System;
using System.Linq;
using AI;

namespace AI.Conditions
{
    [Serializable]
    public class AtWarHostileMagic : BaseCondition
    {
        public AtWarHostileMagic()
        {
            this.Type = ConditionType.AtWarHostileMagic;
            this.Title = this.Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            // IsSorcerer is checked before the cast, so && keeps non-sorcerer keys from being cast
            // and dereferenced.
            this.res = ((WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Any(a => a.Value.AtWar && a.Key.IsSorcerer && ((a.Key as WorldSorcererLord).globalPlayerEnchantments.Any(b => b.managedSpells.ContainsKey((WorldTurnManager.currentFaction as WorldSorcererLord))))));
            if (this.res)
            {
                base.Execute(result);
            }
            return this.res;
        }
    }
}
