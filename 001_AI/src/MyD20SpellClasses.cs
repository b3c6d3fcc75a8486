using System;
using System.Xml.Serialization;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class OnCreateBuff
{
	public System.Int32 power;
	public unitAttribute targetAttribute;

	public OnCreateBuff()
	{
		this.power = 0;
	}

	public void Buff(WorldUnitData unit)
	{
		D20Stats stats = unit.stats;
		switch(targetAttribute){
		case unitAttribute.Charisma:
			stats.abilityScores.charisma.score += power;
			stats.statsModificationsIndicator[2] += power;
			break;
		case unitAttribute.Constitution:
			stats.abilityScores.constitution.score += power;
			stats.statsModificationsIndicator[11] += power;
			break;
		case unitAttribute.Dexterity:
			stats.abilityScores.dexterity.score += power;
			stats.statsModificationsIndicator[5] += power;
			break;
		case unitAttribute.Intelligence:
			stats.abilityScores.intellegence.score += power;
			stats.statsModificationsIndicator[10] += power;
			break;
		case unitAttribute.Strength:
			stats.abilityScores.strength.score += power;
			stats.statsModificationsIndicator[0] += power;
			break;
		case unitAttribute.Wisdom:
			stats.abilityScores.wisdom.score += power;
			stats.statsModificationsIndicator[1] += power;
			break;
		case unitAttribute.ArmorClass:
			stats.armorClassInfo.armorClass += power;
			stats.statsModificationsIndicator[7] += power;
			break;
		case unitAttribute.Hit:
			stats.baseAttackBonus += power;
			stats.statsModificationsIndicator[8] += power;
			break;
		case unitAttribute.MaxHP:
			stats.MaxHitPointsPerFigure += power;
			if(power > 0){
				stats.hitPoints += power * stats.squadCount;
			}
			stats.statsModificationsIndicator[12] += power;
			break;
		case unitAttribute.FortitudeSave:
			stats.savingThrows.fortitude += power;
			stats.statsModificationsIndicator[3] += power;
			break;
		case unitAttribute.ReflexSave:
			stats.savingThrows.reflex += power;
			stats.statsModificationsIndicator[9] += power;
			break;
		case unitAttribute.WillSave:
			stats.savingThrows.will += power;
			stats.statsModificationsIndicator[4] += power;
			break;
		case unitAttribute.SpellResistance:
			stats.spellResistance += power;
			break;
		case unitAttribute.FireResistance:
			stats.SetDamageResistance(DamageType.Fire, power, false);
			break;
		case unitAttribute.FireVulnerability:
			stats.SetDamageVulnerability(DamageType.Fire, power / 100f, false);
			break;
		case unitAttribute.ColdResistance:
			stats.SetDamageResistance(DamageType.Cold, power, false);
			break;
		case unitAttribute.ColdVulnerability:
			stats.SetDamageVulnerability(DamageType.Cold, power / 100f, false);
			break;
		case unitAttribute.PiercingResistance:
			stats.SetDamageResistance(DamageType.Piercing, power, false);
			break;
		case unitAttribute.PiercingVulnerability:
			stats.SetDamageVulnerability(DamageType.Piercing, power / 100f, false);
			break;
		case unitAttribute.ElectricityResistance:
			stats.SetDamageResistance(DamageType.Electricity, power, false);
			break;
		case unitAttribute.ElectricityVulnerability:
			stats.SetDamageVulnerability(DamageType.Electricity, power / 100f, false);
			break;
		case unitAttribute.AcidResistance:
			stats.SetDamageResistance(DamageType.Acid, power, false);
			break;
		case unitAttribute.AcidVulnerability:
			stats.SetDamageVulnerability(DamageType.Acid, power / 100f, false);
			break;
		case unitAttribute.ElementalResistance:
			stats.SetWeaponResistance(WeaponType.Elemental, power, false);
			break;
		case unitAttribute.ElementalVulnerability:
			stats.SetWeaponVulnerability(WeaponType.Elemental, power / 100f, false);
			break;
		case unitAttribute.MundaneResistance:
			stats.SetWeaponResistance(WeaponType.Mundane, power, false);
			break;
		case unitAttribute.MundaneVulnerability:
			stats.SetWeaponVulnerability(WeaponType.Mundane, power / 100f, false);
			break;
		case unitAttribute.MovementPoints:
			unit.movement.points += power;
			break;
		}
		stats.RefreshStats();
	}

	public string GetDescription()
	{
		string description = string.Empty;
		description = description + power.ToString() + " " + Localization.Localize(targetAttribute.ToString());
		return description;
	}
}

[Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute]
public class creatureTypeRestriction
{
	public specialRestrictionSwitch option;

	[XmlElementAttribute("condition")]
	public CreatureType[] condition;

	public creatureTypeRestriction()
	{
		this.option = specialRestrictionSwitch.@default;
	}
}

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class abilityRestriction
{
	public specialRestrictionSwitch option;

	[XmlElementAttribute("condition")]
	public SpecialAbility[] condition;

	public abilityRestriction()
	{
		this.option = specialRestrictionSwitch.@default;
	}
}
