using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class CreateUnitOnKillEffect : SpellEffect{
    
    [XmlIgnore()]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public int id;
    [XmlIgnore()]
    public BattleUnit targetUnit;
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    private BattleUnit tempBattleUnit;
    [XmlIgnore()]
    private bool isDefender;
    public CreateUnitOnKillEffect() {
        delayed = true;
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null)
        {
            targetUnit = targetTile.unit;
            if (BattleUnitsMenager.DefenderAliveUnits.Contains(targetUnit))
            {
                isDefender = false;
            }
            else
            {
                isDefender = true;
            }
           
        }
        while (!SpellManager.canApplyDelayed)
        {
            yield return new WaitForSeconds(0.1f);
        }
        D20Stats tempStats = targetUnit != null ? targetUnit.Stats : default(D20Stats);
        if (targetUnit != null)
        {
            yield return BattleGlobal.unitsMenager.StartCoroutine(targetUnit.WaitForHitEnd(targetUnit));
        }
        yield return new WaitForSeconds(1f);
        if (targetUnit != null && tempStats.hitPoints <= 0)
        {
            targetUnit.corspeUsed = true;
            WorldUnitData tempUnit = null;
            if (isDefender)
            {
                tempUnit = new WorldUnitData(WorldArmyManager.Me.unitsTemplate[id], -1, AIArmyType.EMPTY);

                tempBattleUnit = BattleGlobal.unitsMenager.CreateUnit(tempUnit, targetTile.x, targetTile.y, true, true, false);
                tempBattleUnit.Stats.AddAbility(SpecialAbility.SummonedCreature);
                BattleUnitsMenager.defenderSummonedUnits.Add(tempBattleUnit);
                BattleGlobal.battleProjector.MarkTile(tempBattleUnit, true);
            }
            else
            {
                tempUnit = new WorldUnitData(WorldArmyManager.Me.unitsTemplate[id], -1, AIArmyType.EMPTY);
                tempBattleUnit = BattleGlobal.unitsMenager.CreateUnit(tempUnit, targetTile.x, targetTile.y, true, true, true);
                tempBattleUnit.Stats.AddAbility(SpecialAbility.SummonedCreature);
                BattleUnitsMenager.attackerSummonedUnits.Add(tempBattleUnit);
                BattleGlobal.battleProjector.MarkTile(tempBattleUnit, true);
            }
        }
        yield return new WaitForSeconds(1.5f);
        FinishApplying();
        yield break;
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectCreateOnKill";
            effectDescription.args.Clear();
            effectDescription.args.Add(Localization.Localize("unit_" + id.ToString()));
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectCreateOnKill";
        effectDescription.args.Clear();
        effectDescription.args.Add(Localization.Localize("unit_" + id.ToString()));
        return effectDescription;
    }
}
