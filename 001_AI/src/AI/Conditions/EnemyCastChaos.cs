/*
 * Condition that holds when an at-war sorcerer enemy has ten or more BlackWind global player
 * enchantments or any CloakOfFear one; base.Execute runs only then.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastChaos : BaseCondition
  {
    public EnemyCastChaos()
    {
      Type = ConditionType.EnemyCastChaos;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      var ownFaction = WorldTurnManager.currentFaction as WorldSorcererLord;
      List<WorldSorcererLord> enemies = ownFaction.AIStats.diplomacyStats.Where(a => a.Value.AtWar && a.Key.IsSorcerer).Select(b => b.Key).Cast<WorldSorcererLord>().ToList();
      bool node = false;
      bool unit = false;

      // Counts are per enemy, not summed: two enemies with 6 BlackWind each give false, while one
      // enemy with 10 gives true.
      node = enemies.Any(a => a.globalPlayerEnchantments.Count(b => b.spell.id == (int)SpellEnumerator.BlackWind) >= 10);
      unit = enemies.Any(a => a.globalPlayerEnchantments.Any(b => b.spell.id == (int)SpellEnumerator.CloakOfFear));

      res = unit || node;

      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
