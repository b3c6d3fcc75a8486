/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has a
 * global player enchantment managing a Gravity spell.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastGravity : BaseCondition
  {
    public EnemyCastGravity()
    {
      Type = ConditionType.EnemyCastGravity;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      res =
            (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalPlayerEnchantments
              .Any(b => b.managedSpells.Values.Any(c => c.id == (int)SpellEnumerator.Gravity));
            });

      // base.Execute runs only on a match, and the same boolean stored in res is returned.
      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
