using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
public class CityGuardianEffect : SpellEffect
{
    public int id;
    [XmlIgnore]
    public EffectTargetEnum effectTarget;
    public int amount;
    
    private WFCity affectedCity;

    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!added)
        {
            affectedCity = city;
            AddItself(city);
            city.additionalCityGuardians += CityGuardian;
            added = true;
        }
        FinishApplying();
        yield break;
    }

    public override void Remove(WFCity target)
    {
        target.additionalCityGuardians -= CityGuardian;
    }

    public List<WorldUnitData> CityGuardian()
    {
        List<WorldUnitData> list = new List<WorldUnitData>();
        for (int i = 0; i < amount; i++)
        {
            WorldUnitData data = null;
            data = WorldArmyManager.Me.CreateUnit(id, affectedCity.tile, affectedCity.CapturedBy, false, -1, AIArmyType.EMPTY, true);
            list.Add(data);
        }
        return list;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.args.Clear();
        effectDescription.key = "effectCityGuardian";
        effectDescription.args.Add(Localization.instance.Get("unit_" + id));
        effectDescription.args.Add(amount.ToString());
        return effectDescription;
    }

    public override bool AppliedEffectInfo()
    {
        effectDescription.key = "effectCityGuardian";
        effectDescription.args.Add(Localization.instance.Get("unit_" + id));
        effectDescription.args.Add(amount.ToString());
        return true;
    }
}
