/*
 * Decision-graph condition that holds when an at-war sorcerer in the current faction's diplomacy
 * stats has a global player enchantment managing a BlackMurdoch spell.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastBlackMagic : BaseCondition
  {
    public EnemyCastBlackMagic()
    {
      Type = ConditionType.EnemyCastBlackMagic;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      res =
            (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              // AtWar and IsSorcerer are tested first, so the cast runs only for sorcerer keys. A
              // spell matches under any managedSpells key, not just the current faction's.
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalPlayerEnchantments
              .Any(b => b.managedSpells.Values.Any(c => c.id == (int)SpellEnumerator.BlackMurdoch));
            });

      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
