/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has a
 * global player enchantment whose own spell is InfuseSun.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastInfuseSun : BaseCondition
  {
    public EnemyCastInfuseSun()
    {
      Type = ConditionType.EnemyCastInfuseSun;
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
              .Any(b => b.spell.id == (int)SpellEnumerator.InfuseSun);
            });

      // base.Execute is skipped when no enemy matches, which includes the case where
      // diplomacyStats is empty.
      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
