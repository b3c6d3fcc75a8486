using System.Collections;

[System.Serializable]
[System.Diagnostics.DebuggerStepThrough]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.ComponentModel.DesignerCategory("code")]
public class ConquerCityEffect : SpellEffect
{
    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!resResults.Resisted && !added)
        {
            WorldFaction oldOwner = city.CapturedBy;
            WorldFeaturesManager.Me.GiveCity(city, WorldTurnManager.currentFaction);
            yield return WorldCombatManager.Me.StartCoroutine(WorldCombatManager.Me.CheckBanishmentAndDeactivate(oldOwner, WorldTurnManager.currentFaction));
        }

        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectConquerCity";
        return effectDescription;
    }
}
