/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has a
 * global player enchantment managing an Upheaval spell.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastUpheaval : BaseCondition
  {
    public EnemyCastUpheaval()
    {
      Type = ConditionType.EnemyCastUpheaval;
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
              .Any(b => b.managedSpells.Values.Any(c => c.id == (int)SpellEnumerator.Upheaval));
            });

      // base.Execute is reached only on a match; a false result returns without it.
      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
