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
public class DamageEffect : SpellEffect
{
	[XmlIgnore]
	public DamageDie[] defaultDamageDies = new DamageDie[0];
	[XmlIgnore]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
	[DefaultValue(false)]
	public bool perFigure;
	[XmlElement("damageDies")]
	public DamageDie[] damageDies;
	public DamageEffect()
	{
		perFigure = false;
	}
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
		{
			AttackResults dmg = D20SpellEngine.CalculateSpellDamage(targetTile.unit.Stats, SpellManager.DieConverter(damageDies), targetTile.resolutionResults);
			if (Singleton<WorldCombatManager>.Me.automatic)
			{
				targetTile.unit.Stats.hitPoints -= dmg.totalDamage;
			}
			else
			{
				Singleton<WorldCombatManager>.Me.StartCoroutine(targetTile.unit.SpellDamage(dmg));
			}
		}
		FinishApplying();
		yield break;
	}
	public override void AutoApply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
		{
			AttackResults dmg = D20SpellEngine.CalculateSpellDamage(targetTile.unit.Stats, SpellManager.DieConverter(damageDies), targetTile.resolutionResults);
			targetTile.unit.Stats.hitPoints -= dmg.totalDamage;
		}
	}
	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
	{
		if (SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour))
		{
			AttackResults dmg = D20SpellEngine.CalculateSpellDamage(targetUnit.stats, SpellManager.DieConverter(damageDies), resResults);
			targetUnit.stats.WorldSpellDamage(dmg);
			if (targetUnit.stats.hitPoints <= 0)
			{
				Singleton<WorldArmyManager>.Me.RemoveUnit(targetUnit, UnitRemoveCause.DAMAGE);
			}
		}
		yield break;
	}
	public override IEnumerator Apply(WFCity targetTile, SpellResolutionResults resResults)
	{
		if (resResults.Successful && targetTile.tile.army != null)
		{
			int i = targetTile.tile.army.units.Count;
			while (i > 0)
			{
				AttackResults dmg = D20SpellEngine.CalculateSpellDamage(targetTile.tile.army.units[i - 1].stats, SpellManager.DieConverter(damageDies), resResults);
				targetTile.tile.army.units[i - 1].stats.WorldSpellDamage(dmg);
				if (targetTile.tile.army.units[i - 1].stats.hitPoints <= 0)
				{
					Singleton<WorldArmyManager>.Me.RemoveUnit(targetTile.tile.army.units[i - 1], UnitRemoveCause.DAMAGE);
				}
				i--;
			}
		}
		FinishApplying();
		yield break;
	}
	public override bool AppliedEffectInfo()
	{
		return false;
	}
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectDamage";
		effectDescription.args.Clear();
		DamageDie[] array = damageDies;
		foreach (DamageDie damageDie in array)
		{
			effectDescription.args.Add(damageDie.count + "d" + damageDie.dieType + " " + Localization.instance.Get(damageDie.damageType.ToString()));
		}
		return effectDescription;
	}
}
