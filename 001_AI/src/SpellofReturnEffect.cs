using System.Collections;
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class SpellofReturnEffect : SpellEffect {
	[XmlIgnore]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
    public override IEnumerator Apply(WFCity targetCity, SpellResolutionResults res)
    {
        if(res.Successful)
		{
			(targetCity.CapturedBy as WorldSorcererLord).capital = targetCity;
			(targetCity.CapturedBy as WorldSorcererLord).banished = false;
			if((targetCity.CapturedBy as WorldSorcererLord).summmoningCircle == null)
			{
				(targetCity.CapturedBy as WorldSorcererLord).summmoningCircle = targetCity;
			}
			if(WorldTurnManager.currentFaction.isControledByPlayer)
			{
				MasterAudioPlaylistManager.PlayJingle("Banishment_player_return");
				StatsAndAchievements.UnlockAchievement("CAST_RETURN_SPELL");
			}
			foreach(WorldSorcererLord lord in WorldTurnManager.Sorcerers)
			{
				if(lord.isControledByPlayer)
				{
					WorldGUI.infoMessagesManager.CreateNewMessage_LordReturned(lord, targetCity.CapturedBy as WorldSorcererLord);
				}
			}
        }
        FinishApplying();
		if(WorldTurnManager.currentFaction.isControledByPlayer)
		{
			yield return SimpleWindowsSpawner.SpawnSimpleWindow(0, SimpleWindowType.OK, Vector2.one / 2, "SpellofReturnWindow");
		}
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
		effectDescription.key = "effectSpellofReturn";
        effectDescription.args.Clear();
        return effectDescription;
    }
}
