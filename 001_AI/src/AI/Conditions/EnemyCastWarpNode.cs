/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has
 * WarpNode among its global node enchantments.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastWarpNode : BaseCondition
  {
    public EnemyCastWarpNode()
    {
      Type = ConditionType.EnemyCastWarpNode;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      res =
            (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalNodeEnchantments
              .Any(b => b.spell.id == (int)SpellEnumerator.WarpNode);
            });

      // This reads globalNodeEnchantments rather than the player or unit enchantment lists;
      // base.Execute runs only on a match.
      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
