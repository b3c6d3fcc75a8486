/*
 * Condition that holds when an at-war sorcerer in the current faction's diplomacy stats has a
 * global player enchantment whose own spell is ManaShield.
 */
using System;
using System.Linq;

namespace AI.Conditions
{
  [Serializable]
  public class EnemyCastManaShield : BaseCondition
  {
    public EnemyCastManaShield()
    {
      Type = ConditionType.EnemyCastManaShield;
      this.Title = Type.ToString();
    }

    public override bool Execute(DecisionGraphResult result)
    {
      res =
            (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats
            .Any(a =>
            {
              // Only the enchantment's own spell field is compared; managedSpells is not consulted
              // here.
              return a.Value.AtWar && a.Key.IsSorcerer &&
              (a.Key as WorldSorcererLord).globalPlayerEnchantments
              .Any(b => b.spell.id == (int)SpellEnumerator.ManaShield);
            });

      if (res)
      {
        base.Execute(result);
      }
      return res;
    }
  }
}
