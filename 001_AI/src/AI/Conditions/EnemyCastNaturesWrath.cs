/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has a
 * global player enchantment managing an EarthLore spell.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastNaturesWrath : BaseCondition
  {
    public EnemyCastNaturesWrath()
    {
      Type = ConditionType.EnemyCastNaturesWrath;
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
              .Any(b => b.managedSpells.Values.Any(c => c.id == (int)SpellEnumerator.EarthLore));
            });

      // base.Execute runs only when the scan finds a match; res is returned either way.
      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
