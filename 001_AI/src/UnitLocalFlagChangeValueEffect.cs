using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using UnityEngine;

[DebuggerStepThrough()]
[DesignerCategory("code")]
[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class UnitLocalFlagChangeValueEffect: SpellEffect
{
	public int flagID;
	public int flagValue;
	public bool resetWhenEnds;
	
	public UnitLocalFlagChangeValueEffect()
	{
		this.resetWhenEnds = false;
	}
	
	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults res)
	{
		if (SpellManager.CheckResolution(targetUnit, res, savedBehaviour) && !added)
		{
			targetUnit.stats.localFlags[flagID] += flagValue;
			added = true;
			AddItself(targetUnit);
		}
		FinishApplying();
		yield break;
	}
	
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			added = true;
			AddItself(targetTile.unit);
			targetTile.unit.Stats.localFlags[flagID] += flagValue;
			if (flagID == 14) CheckAuras(targetTile.unit);
		}
		FinishApplying();
		yield break;
	}
	
	public override void AutoApply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			added = true;
			AddItself(targetTile.unit);
			targetTile.unit.Stats.localFlags[flagID] += flagValue;
			if (flagID == 14) CheckAuras(targetTile.unit);
		}
	}
	
	public override void Remove(WorldUnitData targetUnit)
	{
		if (resetWhenEnds && added)
		{
			targetUnit.stats.localFlags[flagID] -= flagValue;
		}
	}
	
	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		if (resetWhenEnds && added)
		{
			if (flagID == 6 && targetTile.unit.Stats.hitPoints <= 0)
			{
				return;
			}
			targetTile.unit.Stats.localFlags[flagID] -= flagValue;
			if (flagID == 14) CheckAuras(targetTile.unit);
		}
	}
	
	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.args.Clear();
			effectDescription.key = "effect" + Enum.Parse(typeof(StatsLocalFlags), flagID.ToString());
			if (flagID == 18 || flagID == 25)
			{
				effectDescription.args.Add(flagValue.ToString());
			}
			return true;
		}
		return false;
	}
	
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.args.Clear();
		effectDescription.key = "effect" + Enum.Parse(typeof(StatsLocalFlags), flagID.ToString());
		if (flagID == 18 || flagID == 25)
		{
			effectDescription.args.Add(flagValue.ToString());
		}
		return effectDescription;
	}
	
	public override string Save()
	{
		String save = String.Empty;
		save += flagID.ToString() + " " + flagValue.ToString() + " " + resetWhenEnds.ToString();
		return save;
	}
	
	public override void Load(WorldUnitData targetUnit, List<String> saveData)
	{
		added = true;
		AddItself(targetUnit);
		this.flagID = Convert.ToInt32(saveData[0]);
		this.flagValue = Convert.ToInt32(saveData[1]);
		this.resetWhenEnds = Convert.ToBoolean(saveData[2]);
		targetUnit.stats.localFlags[flagID] += flagValue;
	}
	
	public void CheckAuras(BattleUnit unit)
	{
		unit.Stats.ClearAuras();
		unit.Stats.LoadAuras();
		unit.Stats.ReactivateAuras(unit);	
	}
}
