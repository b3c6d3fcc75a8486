using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class MaxLevelEffect : SpellEffect
{
	[XmlIgnore]
	public int originalLevel;

	public MaxLevelEffect()
	{
	}

	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
	{
		if (!added)
		{
			AddItself(targetUnit);
			added = true;
			originalLevel = targetUnit.stats.level;
			while (targetUnit.CanLevelUp)
			{
				targetUnit.stats.LevelUp();
			}
			if (targetUnit.stats.IsHero)
			{
				WorldGUI.lvlUpPanel.Prepare();
			}
		}
		FinishApplying();
		yield break;
	}

	public override void Remove(WorldUnitData targetUnit)
	{
		if (added)
		{
			var currHP = targetUnit.stats.hitPoints;
			targetUnit.stats.SetLevel(originalLevel, false);
			targetUnit.stats.hitPoints = (currHP > targetUnit.stats.MaxHitPoints) ? targetUnit.stats.MaxHitPoints : currHP;
		}

	}

	public override bool AppliedEffectInfo()
	{
		if (!added)
		{
			return false;
		}
		effectDescription.key = "effectMaxLevel";
		return true;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		this.effectDescription.key = "effectMaxLevel";
		return this.effectDescription;
	}

	public override string Save()
	{
		return originalLevel.ToString();
	}

	public override void Load(WorldUnitData targetUnit, List<string> saveData)
	{
		originalLevel = Convert.ToInt32(saveData[0]);
		AddItself(targetUnit);
		added = true;
		while (targetUnit.CanLevelUp)
		{
			targetUnit.stats.LevelUp();
		}
		if (targetUnit.stats.IsHero)
		{
			WorldGUI.lvlUpPanel.Prepare();
		}
	}
}
