using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;

using UnityEngine;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class MoveSummoningCircleEffect : SpellEffect
{

	[System.Xml.Serialization.XmlIgnore()]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

	public MoveSummoningCircleEffect()
	{
	}

	public override IEnumerator Apply(WFCity targetCity, SpellResolutionResults res)
	{
		(targetCity.CapturedBy as WorldSorcererLord).summmoningCircle = targetCity;
		FinishApplying();
		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectMoveSummoningCircle";
		effectDescription.args.Clear();
		return effectDescription;
	}
}
