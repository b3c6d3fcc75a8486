using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
public class SavageWeatherEffect : SpellEffect
{
    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!resResults.Resisted && !added)
        {
            added = true;
            AddItself(city);
            yield return Singleton<SpellManager>.Me.StartCoroutine(OnTurnStart(city));
        }
        yield break;
    }

    public override IEnumerator OnTurnStart(WFCity city)
    {
        foreach (WorldTileData worldTileData in city.AdjacentTileList)
        {
            if (worldTileData.IsRoad && UnityEngine.Random.Range(0, 100) <= chance)
            {
                worldTileData.IsRoad = false;
            }
        }
        int i = city.buildings.Count - 1;
        while (i >= 0)
        {
            if (!city.buildings[i].underConstruction && UnityEngine.Random.Range(0, 100) <= chance)
            {
                if (city.CapturedBy.isControledByPlayer)
                {
                    WorldGUI.infoMessagesManager.CreateNewMessage_BuildingDestroyed(city, city.buildings[i], null);
                }
                city.RemoveBuilding(city.buildings[i], true);
            }
            i--;
        }
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectSavageWeather";
        effectDescription.args.Clear();
        effectDescription.args.Add(chance.ToString());
        return effectDescription;
    }

    public override bool AppliedEffectInfo()
    {
        effectDescription.key = "effectSavageWeather";
        effectDescription.args.Clear();
        effectDescription.args.Add(chance.ToString());
        return true;
    }

    public int chance;
}
