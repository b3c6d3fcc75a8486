using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class LordGoldMultiplierEffect : SpellEffect
{
	public int power;

	public LordGoldMultiplierEffect()
	{
	}

	public override IEnumerator Apply(WorldSorcererLord lord)
	{
		if (!this.added)
		{
			AddItself(lord);
			this.added = true;
			lord.goldMultiplierFromSpells += (float)power / 100f;
		}
		FinishApplying();
		yield break;
	}

	public override void Remove(WorldSorcererLord lord)
	{
		lord.goldMultiplierFromSpells -= (float)power / 100f;
	}

	public override bool AppliedEffectInfo()
	{
		if (!this.added)
		{
			return false;
		}
		effectDescription.key = "effectLordGoldMultiplier";
		effectDescription.args.Clear();
		effectDescription.args.Add(Utils.SignAndValue(power));
		return true;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		this.effectDescription.key = "effectLordGoldMultiplier";
		this.effectDescription.args.Clear();
		this.effectDescription.args.Add(Utils.SignAndValue(power));
		return this.effectDescription;
	}

	public override string Save()
	{
		return base.Save();
	}

	public override void Load(WorldSorcererLord targetLord, List<string> saveData)
	{
		AddItself(targetLord);
		added = true;
		targetLord.goldMultiplierFromSpells += (float)power / 100f;
	}
}
