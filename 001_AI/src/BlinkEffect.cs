using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class BlinkEffect : SpellEffect
{
    public BlinkEffect()
        : base()
    { }

    public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
    {
        if (!added)
        {
            WorldArmyData oldArmy = targetUnit.army;
            List<WFCity> possibleCities = targetUnit.army.faction.cities.Where(a => a.tile.plane == targetUnit.army.Tile.plane).OrderBy(b => b.tile.plane.Distance(b.tile, targetUnit.army.Tile, false)).ToList();
            if (possibleCities.Count > 0)
                Singleton<WorldArmyManager>.Me.StartCoroutine(Recall(targetUnit, possibleCities[0]));
            if (oldArmy.IsStillInFaction)
            {
                oldArmy.FindLeader();
                oldArmy.UpdateArmy();
            }
            added = true;
        }
        FinishApplying();
        yield break;
    }

    public IEnumerator Recall(WorldUnitData unit, WFCity sCircle)
    {
        if (!unit.army.faction.IsSorcerer)
        {
            yield break;
        }

        Singleton<WorldArmyManager>.Me.Transfer(unit, unit.army.faction, sCircle.tile, true);
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectBlink";
        return effectDescription;
    }
}
