/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has a
 * global player enchantment managing a TimeStop spell.
 */
using System;
using System.Linq;
using UnityEngine;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastUnchangingWorld : BaseCondition
  {
    public EnemyCastUnchangingWorld()
    {
      Type = ConditionType.EnemyCastUnchangingWorld;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      res =
            (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              // Any stops at the first qualifying enemy, and managedSpells values match regardless
              // of their key.
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalPlayerEnchantments
              .Any(b => b.managedSpells.Values.Any(c => c.id == (int)SpellEnumerator.TimeStop));
            });

      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
