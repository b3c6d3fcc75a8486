/*
 * Passes when a sorcerer in the current faction's diplomacy stats has a global city enchantment
 * holding a managed spell whose key was captured by the current faction and whose value has
 * negative character.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
    [Serializable]
    public class NegativeCityEnch : BaseCondition
    {
        public NegativeCityEnch()
        {
            Type = ConditionType.NegativeCityEnch;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            res = (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Any(a => a.Key.IsSorcerer && (a.Key as WorldSorcererLord).globalCityEnchantments.Any(b => b.managedSpells.Any(c => c.Key.CapturedBy == WorldTurnManager.currentFaction && c.Value.character < 0)));
            if (res) base.Execute(result);
            return res;
        }
    }
}
