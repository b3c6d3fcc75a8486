using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class DestroySiphonEffect : SpellEffect
{
	public override System.Collections.IEnumerator Apply(WFNode node)
	{
		if (added == false)
		{

			node.DestroySiphon();

			added = true;
		}
		FinishApplying();

		yield break;
	}

	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			return true;
		}

		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectDestroySiphon";
		effectDescription.args.Clear();

		return effectDescription;
	}
}
