using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class RandomBuffEffect : SpellEffect {
	public dieBasedOrFlat dieOrFlat;

	[System.Xml.Serialization.XmlElementAttribute("attributeDie")]
	public attributeDieContainer[] attributeDie;

	public int flatValue;

	[System.Xml.Serialization.XmlElementAttribute("targetAttribute")]
	public unitAttribute[] targetAttribute;

	public IncreaseDecrease increase;

	public specialRestrictionSwitch restrictionSwitch;

	[System.Xml.Serialization.XmlElementAttribute("restrictions")]
	public specialRestriction[] restrictions;

	[System.Xml.Serialization.XmlIgnoreAttribute]
	public int power;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public unitAttribute chosenAttribute;

	[System.Xml.Serialization.XmlIgnoreAttribute]
	public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

	public RandomBuffEffect() {
		flatValue = 0;
	}

	public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults = null) {
		if (SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour) && !added) {
			chosenAttribute = targetAttribute[UnityEngine.Random.Range(0, targetAttribute.Length)];
			targetUnit.defaultStrategicSpells[targetUnit.defaultStrategicSpells.Count - 1].effects.Add(this);
			if (dieOrFlat == dieBasedOrFlat.Die) {
				for (int i = 0; i < attributeDie.Length; i++) {
					power += D20SpellEngine.MakeDamageRoll(System.Convert.ToInt32(attributeDie[i].count));
				}
			}
			else
				power = flatValue;
			ModifyAttribute(targetUnit.stats, power);
			added = true;
			appliedOnce = true;
		}
		FinishApplying();
		yield break;
	}

	public override IEnumerator Apply(BattleTile targetTile) {
		if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour) && !appliedOnce) {
			chosenAttribute = targetAttribute[UnityEngine.Random.Range(0, targetAttribute.Length)];
			if (!targetTile.resolutionResults.Saved || targetTile.resolutionResults.Saved && savedBehaviour == SavingThrowEffect.SaveForHalf) {
				targetTile.unit.currentTacticalSpells[targetTile.unit.currentTacticalSpells.Count - 1].effects.Add(this);
				if (dieOrFlat == dieBasedOrFlat.Die) {
					for (int i = 0; i < attributeDie.Length; i++) {
						power += D20SpellEngine.MakeDamageRoll(System.Convert.ToInt32(attributeDie[i].count));
					}
				} else {
					power = flatValue;
				}
				if (targetTile.resolutionResults.Saved && savedBehaviour == SavingThrowEffect.SaveForHalf)
					power /= 2;
				ModifyAttribute(targetTile.unit.Stats, power);
                BattleGlobal.combatLog.LogStatsBuff(targetTile, chosenAttribute, power);
                added = true;
				appliedOnce = true;
			}
		}
		else
			added = false;
		appliedOnce = true;
		FinishApplying();

		yield break;
	}

	public void ModifyAttribute(D20Stats target, int power) {
        if (restrictionSwitch == specialRestrictionSwitch.Include) {
			foreach (SpecialAbility sa in restrictions) {
				if (!target.HasAbility(sa))
					return;
			}
		}
		if (restrictionSwitch == specialRestrictionSwitch.Exclude) {
			foreach (SpecialAbility sa in restrictions) {
				if (target.HasAbility(sa))
					return;
			}
		}

		if (increase == IncreaseDecrease.Decrease)
			power = -power;

		switch (chosenAttribute) {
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
				target.armorClassInfo.armorClass += power;
				target.statsModificationsIndicator[7] += power;
				break;
			case unitAttribute.Hit:
				target.baseAttackBonus += power;
				target.statsModificationsIndicator[8] += power;
				break;
			case unitAttribute.MaxHP:
				target.MaxHitPointsPerFigure += power;
				target.statsModificationsIndicator[12] += power;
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
			case unitAttribute.AllSaves:
				target.savingThrows.will += power;
				target.savingThrows.reflex += power;
				target.savingThrows.fortitude += power;
				break;
		}
		target.RefreshStats();
	}

	public override void Remove(BattleTile targetTile, bool unitDied = false) {
        ModifyAttribute(targetTile.unit.Stats, -power);
		SpellManager.effectsToRemove.Add(this);
	}

	public override void Remove(WorldUnitData target) {
        ModifyAttribute(target.stats, -power);
	}

	public override bool AppliedEffectInfo() {
		if (added && power != 0) {
			effectDescription.args.Clear();
			effectDescription.key = "effect" + chosenAttribute.ToString();
			if (power > 0)
				effectDescription.args.Add("+" + power.ToString());
			else
				effectDescription.args.Add("-" + power.ToString());
			return true;
		}
		return false;
	}

    public override MultiKeyContainer DefaultEffectInfo() {
        effectDescription.key = "effectRandomBuff";
        string condition = string.Empty;
        effectDescription.args.Clear();
        StringBuilder unitAttributeString = new StringBuilder();
        for (int i = 0; i < targetAttribute.Length; i++) {
            if (i > 0) unitAttributeString.Append(", ");
            unitAttributeString.Append(Localization.Localize(targetAttribute[i].ToString()));
        }
        effectDescription.args.Add(unitAttributeString.ToString());

        if (restrictionSwitch == specialRestrictionSwitch.Exclude) {
            foreach (specialRestriction sp in restrictions) {
                condition += "non-" + Localization.instance.Get(sp.ToString()) + "\n";
            }
        }
        else if (restrictionSwitch == specialRestrictionSwitch.Include) {
            foreach (specialRestriction sp in restrictions) {
                condition += Localization.instance.Get(sp.ToString()) + "\n";
            }
        }

        if (dieOrFlat == dieBasedOrFlat.Number) {
            if (increase == IncreaseDecrease.Decrease) {
                condition += "- " + flatValue.ToString();
            } else {
                condition += "+ " + flatValue.ToString();
            }
        } else {
            if (increase == IncreaseDecrease.Decrease) condition += "-";
            else condition += "+";

            foreach (attributeDieContainer ap in attributeDie) {
                condition += ap.count.ToString() + "d" + ap.dieType.ToString();
            }
        }

        effectDescription.args.Add(condition);
        return effectDescription;
    }

    public override void Disable(WorldUnitData target) {
        if (added) {
            ModifyAttribute(target.stats, -power);
        }
    }

    public override void Restore(WorldUnitData target) {
        if (added) {
            ModifyAttribute(target.stats, power);
        }
    }


    public override string GetSavingInfo() {
		if (savedBehaviour == SavingThrowEffect.Negate)
			return Localization.Localize("spellDescription_negate") + " " + Localization.Localize(increase.ToString()) + " " + Localization.Localize(chosenAttribute.ToString());
		else
			return string.Empty;
	}

	#region saving
	public override string Save() {
		string toReturn = string.Empty;
		toReturn += ((int)chosenAttribute).ToString() + " " + power.ToString();
		return toReturn;
	}

	public override void Load(WorldUnitData targetUnit, List<string> saveData) {
		AddItself(targetUnit);
		added = true;
		chosenAttribute = (unitAttribute)System.Convert.ToInt32(saveData[0]);
		power = System.Convert.ToInt32(saveData[1]);
		ModifyAttribute(targetUnit.stats, power);
	}
	#endregion

}
