using System.Collections;

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class SpellofDominationEffect : SpellEffect {

	public override IEnumerator Apply(WorldSorcererLord lord)
    {
		if(!added)
		{
			if(lord.isControledByPlayer)
			{
				MasterAudioPlaylistManager.PlayJingle ("Game_won");
				StatsAndAchievements.UnlockAchievement ("WIN_" + lord.race.ToString());
				StatsAndAchievements.UnlockAchievement("WIN_DOMINATION");
				WorldGUI.winLoseManager.Activate (true);
			}
			else
			{
				WorldGUI.winLoseManager.Activate (false);
			}
		}
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
		effectDescription.key = "effectSpellofDomination";
        return effectDescription;      
    }
}
