using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class DrainLifeEffect : SpellEffect
{
    public float power;
    public DrainLifeEffect()
    {
        delayed = true;
        applyOnce = true;
    }

    public override IEnumerator Apply(BattleTile targetUnit)
    {
        while (!SpellManager.canApplyDelayed)
        {
            yield return new WaitForSeconds(0.1f);
        }
        int damagePool = Mathf.RoundToInt(BattleGlobal.lastSpellDamage * power);
        List<BattleUnit> potentialUnits = BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction, true).Where(a => (a.Stats.hitPoints < a.Stats.MaxHitPoints) && a.Stats.HasAbility(SpecialAbility.Undead)).ToList();

        List<BattleUnit> unitsToHeal = potentialUnits.OrderBy(a => ((float)a.Stats.hitPoints/a.Stats.MaxHitPoints)).ToList();

        while (damagePool > 0  && unitsToHeal.Count > 0)
        {
            BattleUnit currentUnit = unitsToHeal[0];

            if (damagePool > currentUnit.Stats.MaxHitPoints - currentUnit.Stats.hitPoints)
            {
                damagePool -= currentUnit.Stats.MaxHitPoints - currentUnit.Stats.hitPoints;
                currentUnit.Stats.hitPoints = currentUnit.Stats.MaxHitPoints;
            }
            else
            {
                currentUnit.Stats.hitPoints += damagePool;
                damagePool = 0;
            }
            yield return currentUnit.UpdateSquadCount(0);
            potentialUnits = BattleUnitsMenager.GetFactionUnits(BattleTurnControl.currentFaction, true).Where(a => (a.Stats.hitPoints < a.Stats.MaxHitPoints) && a.Stats.HasAbility(SpecialAbility.Undead)).ToList();

            unitsToHeal = potentialUnits.OrderBy(a => ((float)a.Stats.hitPoints / a.Stats.MaxHitPoints)).ToList();
        }

        FinishApplying();
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectDrainLife";

        effectDescription.args.Clear();
        effectDescription.args.Add((power*100).ToString());
        return effectDescription;
    }
}
