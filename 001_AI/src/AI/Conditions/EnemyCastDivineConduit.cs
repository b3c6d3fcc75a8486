/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has a
 * global player enchantment whose own spell is DivineConduit.
 */
using System;
using System.Linq;
using UnityEngine;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastDivineConduit : BaseCondition
  {
    public EnemyCastDivineConduit()
    {
      Type = ConditionType.EnemyCastDivineConduit;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      res =
            (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              // This checks the enchantment's spell field, not its managedSpells; Any stops at the
              // first matching enemy.
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalPlayerEnchantments
              .Any(b => b.spell.id == (int)SpellEnumerator.DivineConduit);
            });

      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
