using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class NodePowerOverrideEffect : SpellEffect
{
	public int power;

	public NodePowerOverrideEffect()
	{
	}

	public override IEnumerator Apply(WFNode targetNode)
	{
		this.added = true;
		AddItself(targetNode);
		targetNode.isOverridden = true;
		targetNode.overriddenValue = power;
		yield break;
	}

	public override void Remove(WFNode targetNode)
	{
		targetNode.isOverridden = false;
	}

	public override bool AppliedEffectInfo()
	{
		this.effectDescription.key = "effectNodeOverride";
		this.effectDescription.args.Clear();
		this.effectDescription.args.Add(power.ToString());
		return true;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		this.effectDescription.key = "effectNodeOverride";
		this.effectDescription.args.Clear();
		this.effectDescription.args.Add(power.ToString());
		return effectDescription;
	}

	public override void Load(WFNode targetNode, List<string> saveData)
	{
		added = true;
		AddItself(targetNode);
		targetNode.isOverridden = true;
		targetNode.overriddenValue = power;
	}
}
