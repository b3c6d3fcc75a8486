using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
public class ChangeCityRangeEffect : SpellEffect
{
    public int power;

    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!resResults.Resisted && !added)
        {
            added = true;
            city.influenceRange += power;
            city.SpawnCityGOS(true);
            city.LoadAdjacentTiles();
            city.CheckResources();
            AddItself(city);
        }
        yield break;
    }

    public override void Remove(WFCity city)
    {
        city.influenceRange -= power;
        city.SpawnCityGOS(true);
        city.LoadAdjacentTiles();
        city.CheckResources();
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectCityRange";
            effectDescription.args.Clear();
            if (power > 0)
            {
                effectDescription.args.Add(Localization.Localize("+" + power));
            }
            else
            {
                effectDescription.args.Add(Localization.Localize(power.ToString()));
            }
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectCityRange";
        effectDescription.args.Clear();
        if (power > 0)
        {
            effectDescription.args.Add(Localization.Localize("+" + power));
        }
        else
        {
            effectDescription.args.Add(Localization.Localize(power.ToString()));
        }
        return effectDescription;
    }

    public override string Save()
    {
        string text = string.Empty;
        text += power.ToString();
        return text;
    }

    public override void Load(WFCity targetCity, List<string> saveData)
    {
        AddItself(targetCity);
        added = true;
        power = System.Convert.ToInt32(saveData[0]);
        targetCity.influenceRange += power;
        targetCity.LoadAdjacentTiles();
        targetCity.CheckResources();
    }
}
