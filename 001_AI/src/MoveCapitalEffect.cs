using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;

using UnityEngine;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class MoveCapitalEffect : SpellEffect
{

	[System.Xml.Serialization.XmlIgnore()]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
    
    public MoveCapitalEffect() {
    }

	public override IEnumerator Apply(WFCity targetCity, SpellResolutionResults res)
	{
		var oldCapital = (targetCity.CapturedBy as WorldSorcererLord).capital;
		(targetCity.CapturedBy as WorldSorcererLord).capital = targetCity;
		oldCapital.SpawnCityGOS();
		targetCity.SpawnCityGOS();
		FinishApplying();
		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectMoveCapital";
		effectDescription.args.Clear();
		return effectDescription;
	}
}
