using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class DamageStrategicAOEEffect : SpellEffect
{
	public int squareSide;

	[XmlElement("damageDies", typeof(DamageDie))]
	public DamageDie[] damageDies;

	[XmlIgnore]
	public DamageDie[] defaultDamageDies = new DamageDie[0];

	[XmlIgnore]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

	public override System.Collections.IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
	{
		if (SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour))
		{
			AttackResults dmg = D20SpellEngine.CalculateSpellDamage(targetUnit.stats, SpellManager.DieConverter(damageDies), resResults);
			targetUnit.stats.WorldSpellDamage(dmg);

			if (targetUnit.stats.hitPoints <= 0)
			{
				Singleton<WorldArmyManager>.Me.RemoveUnit(targetUnit, UnitRemoveCause.DAMAGE, true);
			}
		}
		yield break;
	}

	public override System.Collections.IEnumerator Apply(WFCity targetTile, SpellResolutionResults resResults)
	{

		if (resResults.Successful && targetTile.tile.army != null)
		{

			for (int i = targetTile.tile.army.units.Count; i > 0; --i)
			{
				AttackResults dmg = D20SpellEngine.CalculateSpellDamage(targetTile.tile.army.units[i - 1].stats, SpellManager.DieConverter(damageDies), resResults);
				targetTile.tile.army.units[i - 1].stats.WorldSpellDamage(dmg);

				if (targetTile.tile.army.units[i - 1].stats.hitPoints <= 0)
				{
					Singleton<WorldArmyManager>.Me.RemoveUnit(targetTile.tile.army.units[i - 1], UnitRemoveCause.DAMAGE, true);
				}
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

		foreach (DamageDie dd in damageDies)
		{
			effectDescription.args.Add(dd.count + "d" + dd.dieType + " " + Localization.instance.Get(dd.damageType.ToString()));
		}

		return effectDescription;
	}
}
