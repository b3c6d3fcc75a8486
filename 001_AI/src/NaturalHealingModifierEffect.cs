using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class NaturalHealingModifierEffect : SpellEffect
{
	public int power;

	public NaturalHealingModifierEffect()
	{
	}

	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
	{
		if (SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour))
		{
			if (!this.added)
			{
				this.added = true;
				AddItself(targetUnit);
				targetUnit.stats.naturalHealingModifier += (float)power / 100f;
			}
		}
		FinishApplying();
		yield break;
	}

	public override void Remove(WorldUnitData targetUnit)
	{
		if (added)
		{
			targetUnit.stats.naturalHealingModifier -= (float)power / 100f;
		}
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		this.effectDescription.key = "effectNaturalHealingModifier";
		this.effectDescription.args.Clear();
		this.effectDescription.args.Add((power / 100f).ToString());
		return this.effectDescription;
	}

	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			this.effectDescription.key = "effectNaturalHealingModifier";
			this.effectDescription.args.Clear();
			this.effectDescription.args.Add((power / 100f).ToString());
			return true;
		}
		return false;
	}

	public override string Save()
	{
		string empty = string.Empty;
		return empty + power.ToString();
	}

	public override void Load(WorldUnitData targetUnit, List<string> saveData)
	{
		added = true;
		AddItself(targetUnit);
		power = Convert.ToInt32(saveData[0]);
        targetUnit.stats.naturalHealingModifier += (float)power / 100f;
	}
}
