using System.Collections;
using System.Xml.Serialization;

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class SummonChampionEffect : SpellEffect {
	[XmlIgnore]
	private BattleUnit tempBattleUnit;
	[XmlIgnore]
	public EffectTargetEnum effectTarget;

	public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
		WorldUnitData tempUnit = null;
		WorldUnitTemplate template = WorldGlobal.heroesManager.GetRandomHero(UnitType.CHAMPION, -1, -1, -1);
        
		if (template != null)
		{
			if (city.CapturedBy.isControledByPlayer)
			{
				StatsAndAchievements.UnlockAchievement("RECRUIT_CHAMPION");
			}

			tempUnit = Singleton<WorldArmyManager>.Me.CreateUnit(template.id, (WorldTurnManager.currentFaction as WorldSorcererLord).summmoningCircle.tile, WorldTurnManager.currentFaction, false);
		}

        FinishApplying();

        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.args.Clear();
		effectDescription.key = "effectSummonChampion";
        return effectDescription;
    }

	public override bool AppliedEffectInfo ()
	{
        return false;
    }
}
