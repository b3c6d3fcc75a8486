using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class LordLocalFlagChangeValueEffect : SpellEffect
{
	public int flagID;
	public int flagValue;
	public bool resetWhenEnds;

	public LordLocalFlagChangeValueEffect()
	{
		this.resetWhenEnds = false;
	}

	public override IEnumerator Apply(WorldSorcererLord lord)
	{
		if (!this.added)
		{
            lord.flags[flagID] += flagValue;
			this.added = true;
			AddItself(lord);
		}
		yield break;
	}

	public override void Remove(WorldSorcererLord lord)
	{
		if (this.resetWhenEnds && this.added)
		{
            lord.flags[flagID] -= flagValue;
		}
	}

	public override bool AppliedEffectInfo()
	{
		if (!this.added)
		{
			return false;
		}
		LocalFlagsEnum localFlagsEnum = (LocalFlagsEnum)Enum.Parse(typeof(LocalFlagsEnum), flagID.ToString());
		this.effectDescription.key = "effect" + localFlagsEnum.ToString();
		this.effectDescription.args.Clear();
		switch (localFlagsEnum)
		{
		case LocalFlagsEnum.WELL_OF_MISERY:
			effectDescription.args.Add(flagValue.ToString());
			break;
		case LocalFlagsEnum.REWARD_EXP_BONUS:
			effectDescription.args.Add(Utils.SignAndValue(flagValue));
			break;
		case LocalFlagsEnum.MANA_SHORT:
			effectDescription.args.Add(flagValue.ToString());
			break;
		case LocalFlagsEnum.MANA_SHIELD:
			effectDescription.args.Add(flagValue.ToString());
			break;
		}
		return true;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		LocalFlagsEnum localFlagsEnum = (LocalFlagsEnum)Enum.Parse(typeof(LocalFlagsEnum), flagID.ToString());
		effectDescription.key = "effect" + localFlagsEnum.ToString();
		effectDescription.args.Clear();
		switch (localFlagsEnum)
		{
		case LocalFlagsEnum.WELL_OF_MISERY:
			effectDescription.args.Add(flagValue.ToString());
			break;
		case LocalFlagsEnum.REWARD_EXP_BONUS:
			effectDescription.args.Add(Utils.SignAndValue(flagValue));
			break;
		case LocalFlagsEnum.MANA_SHORT:
			effectDescription.args.Add(flagValue.ToString());
			break;
		case LocalFlagsEnum.MANA_SHIELD:
			effectDescription.args.Add(flagValue.ToString());
			break;
		}
		effectDescription.key = "effect" + Enum.Parse(typeof(LocalFlagsEnum), flagID.ToString());
		return effectDescription;
	}

	public override string Save()
	{
		string result = string.Empty;
		string previous = result;
        result = previous + flagID.ToString() + " " + flagValue.ToString() + " " + resetWhenEnds.ToString();
		return result;
	}

	public override void Load(WorldSorcererLord targetLord, List<string> saveData)
	{
		added = true;
		AddItself(targetLord);
		flagID = Convert.ToInt32(saveData[0]);
		flagValue = Convert.ToInt32(saveData[1]);
		resetWhenEnds = Convert.ToBoolean(saveData[2]);
        targetLord.flags[flagID] += flagValue;
	}
}
