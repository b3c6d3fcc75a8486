using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
[DesignerCategory("code")]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class SacrificePopulationAndBoostProductionEffect : SpellEffect
{
    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!resResults.Resisted && !added)
        {
            added = true;
            if (city.CurrentPopulation < sacrifice || city.buildQueue.Count == 0)
            {
                yield break;
            }
            city.CurrentPopulation -= sacrifice;
            if (city.CurrentBuildEntry.unit != null)
            {
                city.constructedUnit.productionCost -= power;
            }
            else if (city.CurrentBuildEntry.building != null)
            {
                city.constructedBuilding.productionCost -= power;
            }
            city.HandleBuildQueue(true, false);
        }
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectSacrificePopulationAndBoostProduction";
        effectDescription.args.Clear();
        effectDescription.args.Add(sacrifice.ToString());
        effectDescription.args.Add(power.ToString());
        return effectDescription;
    }

    public int sacrifice;

    public int power;
}
