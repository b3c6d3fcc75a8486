using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Collections;
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class DisableAbilityEffect : SpellEffect
{
	[XmlIgnore]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
	public SpecialAbility ability;
	[XmlIgnore]
	private bool removedSomething;
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			AddItself(targetTile.unit);
			appliedOnce = true;
			added = true;
			targetTile.unit.Stats.specialAbilitiesLocks[(int)ability] = true;
			if (targetTile.unit.Stats.HasAbility(ability))
			{
				targetTile.unit.Stats.RemoveAbility(ability);
				removedSomething = true;
			}
		}
		FinishApplying();
		if (added)
		{
			BattleGlobal.unitsMenager.CheckArmyWalkable(targetTile.unit);
		}
		yield break;
	}
	public override void AutoApply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			AddItself(targetTile.unit);
			targetTile.unit.Stats.specialAbilitiesLocks[(int)ability] = true;
			appliedOnce = true;
			added = true;
			if (targetTile.unit.Stats.HasAbility(ability))
			{
				targetTile.unit.Stats.RemoveAbility(ability);
				removedSomething = true;
			}
		}
	}
	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		targetTile.unit.Stats.specialAbilitiesLocks[(int)ability] = false;
		if (removedSomething)
		{
			targetTile.unit.Stats.AddAbility(ability);
		}
	}
	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectDisableAbility";
			effectDescription.args.Clear();
			effectDescription.args.Add(Localization.Localize(ability.ToString()));
			return true;
		}
		return false;
	}
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectDisableAbility";
		effectDescription.args.Clear();
		effectDescription.args.Add(Localization.Localize(ability.ToString()));
		return effectDescription;
	}
}
