using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Collections;
using System.Linq;
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[DebuggerStepThrough]
public class DamageOverTimeEffect : SpellEffect
{
	[XmlIgnore]
	public DamageDie[] defaultDamageDies = new DamageDie[0];
	[XmlIgnore]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
	public int SecondaryVisualEffect;
	[DefaultValue(false)]
	public bool perFigure;
	[XmlIgnore]
	public bool halvedDamage;
	[XmlIgnore]
	public int duration;
	[XmlElement("damageDies")]
	public DamageDie[] damageDies;
	public DamageOverTimeEffect()
	{
		perFigure = false;
	}
	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			applied = true;
			added = true;
			if (targetTile.resolutionResults.Saved && savedBehaviour == SavingThrowEffect.HalfDamage)
			{
				halvedDamage = true;
			}
			AddItself(targetTile.unit);
		}
		else if (targetTile.unit == null || !SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
		{
			FinishApplying();
			yield break;
		}
		if (targetTile.unit != null)
		{
			AttackResults res;
			if (perFigure)
			{
				res = D20SpellEngine.CalculateSpellDamagePerFigure(targetTile.unit.Stats, SpellManager.DieConverter(damageDies), targetTile.resolutionResults);
			}
			else
			{
				res = D20SpellEngine.CalculateSpellDamage(targetTile.unit.Stats, SpellManager.DieConverter(damageDies), targetTile.resolutionResults);
			}
			BattleGlobal.unitsMenager.StartCoroutine(targetTile.unit.SpellDamage(res));
		}
		FinishApplying();
	}
	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectDamageOverTime";
			if (halvedDamage)
			{
				effectDescription.args.Add("\n" + Localization.instance.Get("halved"));
			}
			effectDescription.args.Add(D20Utils.DiceToString(damageDies.ToList()));
			return true;
		}
		return false;
	}
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectDamageOverTime";
		DamageDie[] array = damageDies;
		foreach (DamageDie damageDie in array)
		{
			effectDescription.args.Add("\n" + damageDie.count + "d" + damageDie.dieType + " " + Localization.instance.Get(damageDie.damageType.ToString()));
		}
		return effectDescription;
	}
}
