using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

[Serializable]
[DesignerCategory("code")]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
public class ResetProductionEffect : SpellEffect
{
    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!resResults.Resisted && !added)
        {
            added = true;
            if (city.buildQueue.Count == 0)
            {
                yield break;
            }
            if (city.CurrentBuildEntry.unit != null)
            {
                city.constructedUnit.productionCost = city.avaliableUnits.Find((WorldUnitTemplate u) => u.id == city.CurrentBuildEntry.unit.id).ProductionCost(city);
            }
            else if (city.CurrentBuildEntry.building != null)
            {
                city.constructedBuilding.productionCost = WorldFeaturesManager.buildings[city.race].Values.ToList().Find((WFCityBuildingTemplate a) => a.buildingID == city.CurrentBuildEntry.building.buildingID).productionCost;
            }
        }
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectResetProduction";
        effectDescription.args.Clear();
        return effectDescription;
    }
}
