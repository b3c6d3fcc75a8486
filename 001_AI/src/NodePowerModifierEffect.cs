using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class NodePowerModifierEffect : SpellEffect
{
	public int power;

	public NodePowerModifierEffect()
	{
	}

	public override IEnumerator Apply(WFNode targetNode)
	{
		AddItself(targetNode);
		targetNode.power += power;
		yield break;
	}

	public override void Remove(WFNode targetNode)
	{
		targetNode.power -= power;
	}

	public override bool AppliedEffectInfo()
	{
		this.effectDescription.key = "effectNodeModify";
		this.effectDescription.args.Clear();
		this.effectDescription.args.Add(power);
		return true;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		this.effectDescription.key = "effectNodeModify";
		this.effectDescription.args.Clear();
		if (power > 0)
		{
			this.effectDescription.args.Add("+" + power.ToString());
		}
		else
		{
			this.effectDescription.args.Add(power);
		}
		return this.effectDescription;
	}

	public override string Save()
	{
		string empty = string.Empty;
		return empty + power.ToString();
	}

	public override void Load(WFNode targetNode, List<string> saveData)
	{
		AddItself(targetNode);
		added = true;
		power = Convert.ToInt32(saveData[0]);
		targetNode.power += power;
	}
}
