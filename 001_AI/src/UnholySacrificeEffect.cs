using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public class UnholySacrificeEffect : SpellEffect {

    public float healthMultiplier;

    [XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    private BattleUnit sacrificedUnit;

    public UnholySacrificeEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
        {
            if (!added)
            {
                added = true;                
                sacrificedUnit = targetTile.unit;
                UnholySacrifice(targetTile.unit.Stats.hitPoints, targetTile.unit.worldUnit.army.faction);
                BattleGlobal.unitsMenager.StartCoroutine(targetTile.unit.Kill());
            }
        }
        
        FinishApplying();
        yield break;
    }

    public void UnholySacrifice( int hp, WorldFaction fac)
    {
        int healAmount = (int)((float)hp * healthMultiplier);

        List<BattleUnit> x = BattleUnitsMenager.GetFactionUnits(fac).Where(a => a != sacrificedUnit).OrderBy(a => a.Stats.HitPointsPercentage).ToList<BattleUnit>();
        foreach (BattleUnit item in x)
        {
            if (healAmount <= 0)
            {
                break;
            }
            if (item.Stats.hitPoints == item.Stats.MaxHitPoints)
            {
                break;
            }
            int num = item.Stats.MaxHitPoints - item.Stats.hitPoints;
            if (num >= healAmount)
            {
                BattleGlobal.unitsMenager.StartCoroutine(item.Healing(healAmount));
                healAmount = 0;
            }
            else
            {
                BattleGlobal.unitsMenager.StartCoroutine(item.Healing(num));
                healAmount -= num;
            }
        }
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectUnholySacrifice";
        effectDescription.args.Clear();

        effectDescription.args.Add(healthMultiplier.ToString());

        return effectDescription;
    }
}
