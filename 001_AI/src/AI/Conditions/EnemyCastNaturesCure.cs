/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has a
 * global player enchantment managing a NaturesCurse spell.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastNaturesCure : BaseCondition
  {
    public EnemyCastNaturesCure()
    {
      Type = ConditionType.EnemyCastNaturesCure;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      res =
            (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              // Spells are matched under any managedSpells key, not only the entry held for the
              // current faction.
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalPlayerEnchantments
              .Any(b => b.managedSpells.Values.Any(c => c.id == (int)SpellEnumerator.NaturesCurse));
            });

      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
