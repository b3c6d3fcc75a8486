/*
 * Walks each sorcerer in the current faction's diplomacy stats and their global city enchantments.
 * It passes when any managed spell whose key was captured by this faction pairs negative character
 * with positive city population effectiveness.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
    [Serializable]
    public class NegativePopulationEnch : BaseCondition
    {
        public NegativePopulationEnch()
        {
            Type = ConditionType.NegativePopulationEnch;
            Title = Type.ToString();
        }

        public override bool Execute(DecisionGraphResult result)
        {
            res = (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats.Any(a => a.Key.IsSorcerer && (a.Key as WorldSorcererLord).globalCityEnchantments.Any(b => b.managedSpells.Any(c => c.Key.CapturedBy == WorldTurnManager.currentFaction && c.Value.cityPopulationEffectiveness > 0 && c.Value.character < 0)));
            if (res) base.Execute(result);
            return res;
        }
    }
}
