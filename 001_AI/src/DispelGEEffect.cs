using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class DispelGEEffect : SpellEffect
{
	public float dispelModifier;
	public bool force;

	public override System.Collections.IEnumerator Apply(WorldSorcererLord lord)
	{
		int mana = lord.spellsAffectingLord[lord.spellsAffectingLord.Count - 1].manaCastCost + (lord.spellsAffectingLord[lord.spellsAffectingLord.Count - 1].overloadCount * lord.spellsAffectingLord[lord.spellsAffectingLord.Count - 1].increaseManaCost);

		yield return Singleton<WorldCombatManager>.Me.StartCoroutine(DispelPanel.ShowGEDispelWindow(dispelModifier, mana, force));

		yield break;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		if (force)
		{
			effectDescription.key = "effectDispelGE_forced";
		}
		else
		{
			effectDescription.key = "effectDispelGE";
			effectDescription.args.Clear();
		}
		return effectDescription;
	}
}
