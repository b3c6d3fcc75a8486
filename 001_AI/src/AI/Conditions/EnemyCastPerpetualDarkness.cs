/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has a
 * global player enchantment managing a Vortex spell.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastPerpetualDarkness : BaseCondition
  {
    public EnemyCastPerpetualDarkness()
    {
      Type = ConditionType.EnemyCastPerpetualDarkness;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      res =
            (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              // The IsSorcerer test comes before the cast, so non-sorcerer keys are never cast to
              // WorldSorcererLord.
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalPlayerEnchantments
              .Any(b => b.managedSpells.Values.Any(c => c.id == (int)SpellEnumerator.Vortex));
            });

      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
