/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has
 * DestructionAegis among its global unit enchantments, not its player enchantments.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastDestructionAegis : BaseCondition
  {
    public EnemyCastDestructionAegis()
    {
      Type = ConditionType.EnemyCastDestructionAegis;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      res =
            (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalUnitEnchantments
              .Any(b => b.spell.id == (int)SpellEnumerator.DestructionAegis);
            });

      // base.Execute runs only on a match; with no diplomacy entries, Any yields false.
      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
