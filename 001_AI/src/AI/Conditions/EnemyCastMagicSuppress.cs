/*
 * Condition that holds when at-war sorcerer enemies have a WarpCreature or WarpItem global player
 * enchantment and also have an enchantment whose managed spell for the current faction is
 * NormalMagic.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastMagicSuppress : BaseCondition
  {
    public EnemyCastMagicSuppress()
    {
      Type = ConditionType.EnemyCastMagicSuppress;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      var counteredSpells = (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalPlayerEnchantments
              .Any(b => b.spell.id == (int)SpellEnumerator.WarpCreature || b.spell.id == (int)SpellEnumerator.WarpItem);
            });

      // This scan runs separately from the first one, so the two parts may be met by different
      // enemies, e.g. WarpItem on one enemy and NormalMagic on another.
      var superCounteredSpell = (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              // ContainsKey guards the indexer lookup, so enchantments holding no entry for the
              // current faction are skipped rather than indexed.
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalPlayerEnchantments
              .Any(b => b.managedSpells.ContainsKey((WorldTurnManager.currentFaction as WorldSorcererLord)) && b.managedSpells[(WorldTurnManager.currentFaction as WorldSorcererLord)].id == (int)SpellEnumerator.NormalMagic);
            });

      res = counteredSpells && superCounteredSpell;

      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
