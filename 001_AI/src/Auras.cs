using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Aura
{
	public AuraTargetRangeEnum auraRange;
	public AuraTargetFactionEnum auraFaction;
	public SpecialAbility auraType;

	[XmlIgnoreAttribute()]
	public BattleUnit owner;
	
	[NonSerialized()]
	[XmlElementAttribute("DoubleCriticalChance", typeof(DoubleCriticalChanceEffect))]
	[XmlElementAttribute("EnchantedWeapon", typeof(EnchantedWeaponEffect))]
	[XmlElementAttribute("RecallToSummoningCircle", typeof(RecallToSummoningCircleEffect))]
	[XmlElementAttribute("UnitLocalFlagChangeValue", typeof(UnitLocalFlagChangeValueEffect))]
	[XmlElementAttribute("BuffAttributes", typeof(BuffAttributesEffect))]
	[XmlElementAttribute("DamageBonus", typeof(DamageBonusEffect))]
	public SpellEffect[] Items;

	[XmlIgnoreAttribute()]
	private List<BattleUnit> currentTargets = new List<BattleUnit>();

	public void Activate(BattleUnit unit)
	{
		owner = unit;

		var targets = GetAuraTargets();
		foreach (var target in targets)
		{
			if (target.Stats.aurasAffectingMe.Any(a => a.aura == auraType)) continue;

			target.Stats.aurasAffectingMe.Add(new AuraPlusCaster(auraType, owner));
			if (!currentTargets.Contains(target)) currentTargets.Add(target);
			foreach (var spellEffect in Items)
			{
				spellEffect.AuraApply(target);
			}
		}		
	}
	
	public void Reactivate()
	{
		var targets = GetAuraTargets();
		foreach (var target in targets)
		{
			if (target.auras.Any(a => a.aura == auraType)) continue;

			target.auras.Add(new AuraPlusCaster(auraType, owner));
			foreach (var spellEffect in Items)
			{
				spellEffect.AuraApply(target);
			}
		}
	}

	public void Deactivate()
	{
		var targets = GetAuraTargets().Union(currentTargets).ToList();
		foreach (var target in targets)
		{
			var aura = target.Stats.aurasAffectingMe.Find(a => a.caster == owner);

			if (aura == null) continue;

			foreach (var spellEffect in Items)
			{
				spellEffect.AuraRemove(target);
			}
			target.Stats.aurasAffectingMe.Remove(aura);
		}
		currentTargets.Clear();
	}

	public List<BattleUnit> GetAuraTargets()
	{
		List<BattleUnit> result = new List<BattleUnit>();
		switch (auraRange)
		{
			case AuraTargetRangeEnum.All:
				foreach (var tile in BattleGlobal.tiles)
				{
					if (tile.unit != null && tile.unit != owner && !result.Contains(tile.unit))
					{
						result.Add(tile.unit);
					}
				}
				break;
			case AuraTargetRangeEnum.Nearby:
				foreach (var tile in owner.position.Neighbours)
				{
					if (tile != null && tile.unit != null && tile.unit != owner && !result.Contains(tile.unit))
					{
						result.Add(tile.unit);
					}
				}
				break;
			default:
				break;
		}

		switch (auraFaction)
		{
			case AuraTargetFactionEnum.All:
				break;
			case AuraTargetFactionEnum.Enemy:
				for (var i = result.Count - 1; i >= 0; i--)
				{
					if (!result[i].IsOppositeTo(owner))
					{
						result.RemoveAt(i);
					}
				}
				break;
			case AuraTargetFactionEnum.Friendly:
				for (var i = result.Count - 1; i >= 0; i--)
				{
					if (result[i].IsOppositeTo(owner))
					{
						result.RemoveAt(i);
					}
				}
				break;
			default:
				break;
		}

		return result;
	}

	public Aura Clone()
	{
		Aura result = new Aura();
		result.auraFaction = auraFaction;
		result.auraRange = auraRange;
		result.auraType = auraType;
		result.Items = (SpellEffect[])Items.Clone();
		return result;
	}

	public string AuraInfo()
	{
		var temp = new List<MultiKeyContainer>();
		foreach (var spellEffect in Items)
		{
			if (spellEffect.AuraInfo())
			{
				temp.Add(spellEffect.effectDescription);
			}
		}
		string result = string.Empty;

		foreach (var spellEffect in temp)
		{
			result = result + String.Format(Localization.instance.Get(spellEffect.key), spellEffect.args.Cast<object>().ToArray()) + "\n";
		}
		
		return result;
	}
}

[System.Serializable()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class BuffAttributesEffect : SpellEffect
{
	public dieBasedOrFlat dieOrFlat;
	[System.Xml.Serialization.XmlElementAttribute("attributeDie")]
	public attributeDieContainer[] attributeDie;
	public int flatValue;
	public unitAttribute targetAttribute;
	public IncreaseDecrease increase;
	public specialRestrictionSwitch restrictionSwitch;
	[System.Xml.Serialization.XmlElementAttribute("restrictions")]
	public specialRestriction[] restrictions;
	[System.Xml.Serialization.XmlIgnoreAttribute()]
	public int power;
	[XmlIgnoreAttribute()]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
	[System.Xml.Serialization.XmlIgnoreAttribute()]
	public D20Stats d20Target;
	[XmlIgnoreAttribute()]
	private Dictionary<BattleUnit, int> auraPowers = new Dictionary<BattleUnit, int>();

	public BuffAttributesEffect()
	{
		this.flatValue = 0;
	}

	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults = null)
	{
		if (!added)
		{
			if (targetUnit != null && SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour))
			{
				targetUnit.defaultStrategicSpells[targetUnit.defaultStrategicSpells.Count-1].effects.Add(this);
				if (this.dieOrFlat == dieBasedOrFlat.Die)
				{
					foreach (attributeDieContainer die in this.attributeDie)
					{
						power += D20SpellEngine.MakeDamageRoll(Convert.ToInt32(die.count));
					}
				}
				else
				{
					power = flatValue;
				}
				ModifyAttribute(targetUnit.stats, power);
				d20Target = targetUnit.stats;
				d20Target.RefreshStats();
			}
		}
		added = true;
		FinishApplying();
		yield break;
	}

	public override IEnumerator Apply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			targetTile.unit.currentTacticalSpells[targetTile.unit.currentTacticalSpells.Count - 1].effects.Add(this);
			if (this.dieOrFlat == dieBasedOrFlat.Die)
			{
				foreach (attributeDieContainer die in this.attributeDie)
				{
					power += D20SpellEngine.MakeDamageRoll(Convert.ToInt32(die.count));
				}
			}
			else
			{
				power = flatValue;
			}
			d20Target = targetTile.unit.Stats;
			ModifyAttribute(targetTile.unit.Stats, power);
			if (!Singleton<WorldCombatManager>.Me.automatic)
			{
				BattleGlobal.combatLog.LogStatsBuff(targetTile, this.targetAttribute, power);
			}
			
			d20Target.RefreshStats();
		}
		added = true;
		FinishApplying();
		yield break;
	}

	public override void AutoApply(BattleTile targetTile)
	{
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, this.savedBehaviour) && !added)
		{
			targetTile.unit.currentTacticalSpells[targetTile.unit.currentTacticalSpells.Count - 1].effects.Add(this);
			if (this.dieOrFlat == dieBasedOrFlat.Die)
			{
				foreach (var die in this.attributeDie)
				{
					power += D20SpellEngine.MakeDamageRoll(Convert.ToInt32(die.count));
				}
			}
			else
			{
				power = flatValue;
			}
			d20Target = targetTile.unit.Stats;
			ModifyAttribute(targetTile.unit.Stats, power);

			if (!Singleton<WorldCombatManager>.Me.automatic)
			{
				BattleGlobal.combatLog.LogStatsBuff(targetTile, this.targetAttribute, power);
			}
		}
		added = true;
	}
	

	public void ModifyAttribute(D20Stats target, int power)
	{
		if (target.hitPoints <= 0) return;

		if (restrictionSwitch == specialRestrictionSwitch.Include)
		{
			foreach (SpecialAbility specialAbility in restrictions)
			{
				if (!target.HasAbility(specialAbility))
				{
					return;
				}
			}
		}

		if (restrictionSwitch == specialRestrictionSwitch.Exclude)
		{
			foreach (SpecialAbility specialAbility in restrictions)
			{
				if (target.HasAbility(specialAbility))
				{
					return;
				}
			}
		}

		if (increase == IncreaseDecrease.Decrease)
		{
			power = -power;
		}
		switch (targetAttribute)
		{
			case unitAttribute.Charisma:
				target.abilityScores.charisma.score += power;
				target.statsModificationsIndicator[2] += power;
				break;
			case unitAttribute.Constitution:
				target.abilityScores.constitution.score += power;
				target.statsModificationsIndicator[11] += power;
				break;
			case unitAttribute.Dexterity:
				target.abilityScores.dexterity.score += power;
				target.statsModificationsIndicator[5] += power;
				break;
			case unitAttribute.Intelligence:
				target.abilityScores.intellegence.score += power;
				target.statsModificationsIndicator[10] += power;
				break;
			case unitAttribute.Strength:
				target.abilityScores.strength.score += power;
				target.statsModificationsIndicator[0] += power;
				break;
			case unitAttribute.Wisdom:
				target.abilityScores.wisdom.score += power;
				target.statsModificationsIndicator[1] += power;
				break;
			case unitAttribute.ArmorClass:
				target.armorClassInfo.armorBonus += power;
				target.statsModificationsIndicator[7] += power;
				break;
			case unitAttribute.Hit:
				target.hitBonus += power;
				target.statsModificationsIndicator[8] += power;
				break;
			case unitAttribute.MaxHP:
				target.MaxHitPointsPerFigure += power;
				if (power > 0)
				{
					target.hitPoints += power * target.squadCount;
				}
				target.statsModificationsIndicator[12] += power;
				if (target.hitPoints <= 0)
				{
					target.hitPoints = 1;
				}
				break;
			case unitAttribute.FortitudeSave:
				target.savingThrows.fortitude += power;
				target.statsModificationsIndicator[3] += power;
				break;
			case unitAttribute.ReflexSave:
				target.savingThrows.reflex += power;
				target.statsModificationsIndicator[9] += power;
				break;
			case unitAttribute.WillSave:
				target.savingThrows.will += power;
				target.statsModificationsIndicator[4] += power;
				break;
			case unitAttribute.HpPercentageBonus:
				target.hpPercentageBonus += power / 100f;
				if (power > 0)
				{
					target.hitPoints += (int)(target.MaxHitPointsPerFigure * target.squadCount * (power / 100f));
				}
				if (target.hitPoints > target.MaxHitPoints)
				{
					target.hitPoints = target.MaxHitPoints;
				}
				if (target.hitPoints <= 0)
				{
					target.hitPoints = 1;
				}
				break;
			case unitAttribute.SpellResistance:
				target.spellResistance += power;
				break;
			case unitAttribute.FireResistance:
				target.SetDamageResistance(DamageType.Fire, power, false);
				break;
			case unitAttribute.FireVulnerability:
				target.SetDamageVulnerability(DamageType.Fire, power / 100f, false);
				break;
			case unitAttribute.ColdResistance:
				target.SetDamageResistance(DamageType.Cold, power, false);
				break;
			case unitAttribute.ColdVulnerability:
				target.SetDamageVulnerability(DamageType.Cold, power / 100f, false);
				break;
			case unitAttribute.PiercingResistance:
				target.SetDamageResistance(DamageType.Piercing, power, false);
				break;
			case unitAttribute.PiercingVulnerability:
				target.SetDamageVulnerability(DamageType.Piercing, power / 100f, false);
				break;
			case unitAttribute.ElectricityResistance:
				target.SetDamageResistance(DamageType.Electricity, power, false);
				break;
			case unitAttribute.ElectricityVulnerability:
				target.SetDamageVulnerability(DamageType.Electricity, power / 100f, false);
				break;
			case unitAttribute.AcidResistance:
				target.SetDamageResistance(DamageType.Acid, power, false);
				break;
			case unitAttribute.AcidVulnerability:
				target.SetDamageVulnerability(DamageType.Acid, power / 100f, false);
				break;
			case unitAttribute.ElementalResistance:
				target.SetWeaponResistance(WeaponType.Elemental, power, false);
				break;
			case unitAttribute.ElementalVulnerability:
				target.SetWeaponVulnerability(WeaponType.Elemental, power / 100f, false);
				break;
			case unitAttribute.MundaneResistance:
				target.SetWeaponResistance(WeaponType.Mundane, power, false);
				break;
			case unitAttribute.MundaneVulnerability:
				target.SetWeaponVulnerability(WeaponType.Mundane, power / 100f, false);
				break;
			case unitAttribute.PositiveEnergyResistance:
				target.SetDamageResistance(DamageType.PositiveEnergy, power, false);
				break;
			case unitAttribute.NegativeEnergyResistance:
				target.SetDamageResistance(DamageType.NegativeEnergy, power, false);
				break;
			case unitAttribute.AllSaves:
				target.savingThrows.will += power;
				target.savingThrows.reflex += power;
				target.savingThrows.fortitude += power;
				break;
		}
		target.RefreshStats();
		target.RenewResistances();
	}

	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		if (added)
		{
			ModifyAttribute(targetTile.unit.Stats, -power);
			added = false;
			d20Target.RefreshStats();
		}
	}

	public override void Remove(WorldUnitData target)
	{
		ModifyAttribute(target.stats, -power);
	}

	public override bool AppliedEffectInfo()
	{
		if (added && power != 0)
		{
			if (this.restrictionSwitch == specialRestrictionSwitch.Include)
			{
				foreach (SpecialAbility specialAbility in restrictions)
				{
					if (!d20Target.HasAbility(specialAbility))
					{
						return false;
					}
				}
			}

			if (this.restrictionSwitch == specialRestrictionSwitch.Exclude)
			{
				foreach (SpecialAbility specialAbility in restrictions)
				{
					if (d20Target.HasAbility(specialAbility))
					{
						return false;
					}
				}
			}
			this.effectDescription.args.Clear();
			this.effectDescription.key = "effect" + targetAttribute.ToString();
			int shownPower = power;
			if (this.increase == IncreaseDecrease.Decrease)
			{
				shownPower = -power;
			}
			if (shownPower > 0)
			{
				effectDescription.args.Add("+" + shownPower.ToString());
			}
			else
			{
				effectDescription.args.Add(shownPower.ToString());
			}
			return true;
		}
		return false;
	}

	public override bool AuraInfo()
	{
		this.effectDescription.args.Clear();
		this.effectDescription.key = "effect" + targetAttribute.ToString();
		if (power > 0)
		{
			effectDescription.args.Add("+" + power.ToString());
		}
		else
		{
			effectDescription.args.Add(power.ToString());
		}
		return true;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effect" + targetAttribute.ToString();
		string result = string.Empty;

		effectDescription.args.Clear();

		if (restrictionSwitch == specialRestrictionSwitch.Exclude)
		{
			foreach (var specialRestriction in restrictions)
			{
				result = result + "non-" + Localization.instance.Get(specialRestriction.ToString()) + "\n";
			}
		}
		else if (restrictionSwitch == specialRestrictionSwitch.Include)
		{
			foreach (var specialRestriction in restrictions)
			{
				result = result + Localization.instance.Get(specialRestriction.ToString()) + "\n";
			}
		}

		if (dieOrFlat == dieBasedOrFlat.Number)
		{
			if (increase == IncreaseDecrease.Decrease)
			{
				result = result + "-" + flatValue;
			}
			else
			{
				result = result + "+ " + flatValue;
			}
		}
		else
		{
			if (increase == IncreaseDecrease.Decrease)
			{
				result += "-";
			}
			else
			{
				result += "+";
			}
			foreach (var die in attributeDie)
			{
				result = result + die.count + "d" + die.dieType;
			}
		}
		
		effectDescription.args.Add(result);

		return effectDescription;
	}

	public override void Disable(WorldUnitData target)
	{
		if (added)
			ModifyAttribute(target.stats, -power);
	}

	public override void Restore(WorldUnitData target)
	{
		if (added)
			ModifyAttribute(target.stats, power);
	}

	public override string GetSavingInfo()
	{
		if (savedBehaviour == SavingThrowEffect.Negate)
			return Localization.Localize("spellDescription_negate") + " " + Localization.Localize(this.increase.ToString()) + " " + Localization.Localize(this.targetAttribute.ToString());
		else
			return string.Empty;
	}

	public override string Save()
	{
		string result = string.Empty;

		result = result + power + " ";

		result += ((int)this.targetAttribute);

		return result;
	}

	public override void Load(WorldUnitData targetUnit, List<string> saveData)
	{
		added = true;
		power = Convert.ToInt32(saveData[0]);
		d20Target = targetUnit.stats;
		AddItself(targetUnit);
		ModifyAttribute(targetUnit.stats, power);

		d20Target.RefreshStats();
	}

	public override void AuraApply(BattleUnit unit)
	{
		power = 0;
		if (this.dieOrFlat == dieBasedOrFlat.Die)
		{
			foreach (attributeDieContainer attributeDie in this.attributeDie)
			{
				power += D20SpellEngine.MakeDamageRoll(Convert.ToInt32(attributeDie.count));
			}
		}
		else
		{
			power = flatValue;
		}

		auraPowers[unit] = power;
		ModifyAttribute(unit.Stats, power);		
	}

	public override void AuraRemove(BattleUnit unit)
	{
		int appliedPower;
		if (!auraPowers.TryGetValue(unit, out appliedPower)) appliedPower = power;
		auraPowers.Remove(unit);
		ModifyAttribute(unit.Stats, -appliedPower);		
	}
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class attributeDieContainer
{
	public int count;

	public int dieType;
}

[System.Serializable()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class DamageBonusEffect : SpellEffect
{
	public int power;

	public DamageBonusEffect()
	{
	}

    [XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public override IEnumerator Apply(BattleTile targetTile)
    {
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
		{
			AddItself(targetTile.unit);
		    targetTile.unit.Stats.extraDamageBonus += power;
		    added = true;
		    targetTile.unit.Stats.RefreshStats();
		}
		FinishApplying();
        yield break;
    }

    public override void AutoApply(BattleTile targetTile)
    {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !added)
        {
            AddItself(targetTile.unit);
            targetTile.unit.Stats.extraDamageBonus += power;
            added = true;
            targetTile.unit.Stats.RefreshStats();
        }
    }

	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
	{
        if (SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour) && !added)
        {
        AddItself(targetUnit);
            targetUnit.stats.extraDamageBonus += power;
            added = true;
        }

		FinishApplying();
        yield break;
    }

	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		targetTile.unit.Stats.extraDamageBonus -= power;
		targetTile.unit.Stats.RefreshStats();
	}

	public override void Remove(WorldUnitData targetUnit)
	{
		targetUnit.stats.extraDamageBonus -= power;
		targetUnit.stats.RefreshStats();
	}

	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			if (power > 0)
			{
				effectDescription.key = "effectBonusDamage";
			}
			else
			{
				effectDescription.key =	"effectBonusDamageNegative";
			}

			effectDescription.args.Add(power.ToString());

			return true;
		}
		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		if (power > 0)
		{
			effectDescription.key = "effectBonusDamage";
		}
		else
		{
			effectDescription.key =	"effectBonusDamageNegative";
		}

		effectDescription.args.Add(power.ToString());

		return effectDescription;
	}

	public override void AuraApply(BattleUnit unit)
	{
		unit.Stats.extraDamageBonus += power;
	}

	public override void AuraRemove(BattleUnit unit)
	{
		unit.Stats.extraDamageBonus -= power;
	}

	public override bool AuraInfo()
	{
		this.effectDescription.args.Clear();
		this.effectDescription.key = "effectBonusDamage";
		if (power > 0)
		{
			effectDescription.args.Add("+" + power.ToString());
		}
		else
		{
			effectDescription.args.Add(power.ToString());
		}
		return true;
	}

	public override string Save()
	{
		return power.ToString();
	}

	public override void Load(WorldUnitData targetUnit, List<string> saveData)
	{
		power = Convert.ToInt32(saveData[0]); 
		AddItself(targetUnit);
		targetUnit.stats.extraDamageBonus += power;
		added = true;
		targetUnit.stats.RefreshStats();
	}
}

[System.Serializable()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class DoubleCriticalChanceEffect : SpellEffect
{
    [XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    [XmlIgnoreAttribute()]
    public Dictionary<Attack, int> changedAttacks = new Dictionary<Attack, int>();

    public DoubleCriticalChanceEffect()
	{
	}

	public override IEnumerator Apply(BattleTile targetTile)
	{		
		if (!added && targetTile.unit != null)
		{
            AddItself(targetTile.unit);
            added = true;
            foreach (var attack in targetTile.unit.Stats.attacks)
            {
                int temp = attack.criticalRange - (21 - attack.criticalRange);
                changedAttacks[attack] = attack.criticalRange - temp;
                attack.criticalRange = temp;
            }
		}
        FinishApplying();
		yield break;
	}

    public override void AutoApply(BattleTile targetTile)
    {
        if (!added && targetTile.unit != null)
        {
            AddItself(targetTile.unit);
            added = true;
            foreach (var attack in targetTile.unit.Stats.attacks)
            {
                int temp = attack.criticalRange - (21 - attack.criticalRange);
                changedAttacks[attack] = attack.criticalRange - temp;
                attack.criticalRange = temp;
            }
        }
    }

	public override void Remove(BattleTile targetTile, bool unitDied = false)
	{
		if (added)
		{
			foreach (var attack in changedAttacks)
			{
				attack.Key.criticalRange += attack.Value;
			}
		}
	}

	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectDoubleCriticalChance";
			return true;
		}
		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{		
		effectDescription.key = "effectDoubleCriticalChance";
		
		return effectDescription;
	}
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Serializable()]
public class EnchantedWeaponEffect : SpellEffect
{
	[System.Xml.Serialization.XmlElementAttribute("die")]
	public DamageDie[] die;

	public EnchantedWeaponEffect()
	{
	}

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null && !added)
        {		
			targetTile.unit.Stats.enchantedWeaponBonuses.AddRange(die);
            AddItself(targetTile.unit);
            added = true;
        }

        FinishApplying();
        yield break;
    }

    public override void AutoApply(BattleTile targetTile)
    {
        if (targetTile.unit != null && !added)
        {
            targetTile.unit.Stats.enchantedWeaponBonuses.AddRange(die);
            AddItself(targetTile.unit);
            added = true;
        }
    }

	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults)
	{
        if (!added)
        {
			targetUnit.stats.enchantedWeaponBonuses.AddRange(die);
            AddItself(targetUnit);
            added = true;
        }

		FinishApplying();
        yield break;
	}
	
    public override void Remove(BattleTile targetTile, bool unitDied = false)
    {
		foreach (var d in die)
		{
			targetTile.unit.Stats.enchantedWeaponBonuses.Remove(d);
		}
    }

	public override void Remove(WorldUnitData targetUnit)
	{
		foreach (var d in die)
		{
			targetUnit.stats.enchantedWeaponBonuses.Remove(d);
		}
	}

	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectEnchantedWeapon";
			effectDescription.args.Clear();
			string result = string.Empty;
			foreach (var damageDie in die)
			{
				result += "\n" + damageDie.count + "d" + damageDie.dieType + " " + Localization.instance.Get(damageDie.damageType.ToString()) ;
			}
			effectDescription.args.Add(result);
			return true;
		}
		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectEnchantedWeapon";
		string result = string.Empty;
		foreach (var damageDie in die)
		{
			result += "\n" + damageDie.count + "d" + damageDie.dieType + " " + Localization.instance.Get(damageDie.damageType.ToString()) ;
		}
		effectDescription.args.Add(result);
		return effectDescription;
	}

	public override string Save()
	{
		string result = string.Empty;
		result = result + die.Length + " ";
		foreach (var d in die)
		{
			result = result + d.count + " " + d.dieType + " " + (int)d.damageType + " ";
		}
		return result;
	}

	public override void Load(WorldUnitData targetUnit, List<string> saveData)
	{
		added = true;
		AddItself(targetUnit);
		die = new DamageDie[Convert.ToInt32(saveData[0])];

	    int j  = 0;
		int k = 0;
	    for (int i = 0; i < Convert.ToInt32(saveData[0]); i ++)
	    {
			DamageDie tempDie = new DamageDie();
		    tempDie.count = Convert.ToInt32(saveData[1+j]); j++;
		    tempDie.dieType= Convert.ToInt32(saveData[1 + j]); j++;
		    tempDie.damageType = (DamageType) Convert.ToInt32(saveData[1 + j]); j++;
		    die[k] = tempDie;
			k ++;
	    }
	    
		targetUnit.stats.enchantedWeaponBonuses.AddRange(die);
	}
}
