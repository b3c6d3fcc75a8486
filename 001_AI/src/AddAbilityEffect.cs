using System.Collections.Generic;

[System.Serializable]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class AddAbilityEffect : SpellEffect {
    public SpecialAbility ability;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public new EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public AddAbilityEffect() {
    }

    public override System.Collections.IEnumerator Apply(BattleTile targetTile) {
        if (!added && (targetTile.unit != null)) {
            if (!targetTile.resolutionResults.Saved || (targetTile.resolutionResults.Saved && ((savedBehaviour == SavingThrowEffect.None) || (savedBehaviour == SavingThrowEffect.HalfDamage)))) {
                AddItself(targetTile.unit);
                added = true;
                targetTile.unit.Stats.AddAbility(ability);
            }
        }
        FinishApplying();
        yield break;
    }

    public override void Remove(BattleTile targetTile, bool unitDied = false) {
        if (added) {
            targetTile.unit.Stats.RemoveAbility(ability);
        }
    }

    public override void Remove(WorldUnitData targetUnit) {
        if (added) {
            targetUnit.stats.RemoveAbility(ability);
        }
    }

    public override System.Collections.IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults) {
        if (!added) {
            targetUnit.stats.AddAbility(ability);
            added = true;
            AddItself(targetUnit);
            if ((ability == SpecialAbility.Undead) && targetUnit.stats.IsHero && targetUnit.army.faction.isControledByPlayer) {
                StatsAndAchievements.UnlockAchievement("TURN_HERO");
            }
        }
        yield break;
    }

    public override bool AppliedEffectInfo() {
        if (added) {
            effectDescription.key = "effectAddAbility";
            effectDescription.args.Clear();
            effectDescription.args.Add(Localization.Localize(ability.ToString()));
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo() {
        effectDescription.key = "effectAddAbility";
        effectDescription.args.Clear();
        effectDescription.args.Add(Localization.Localize(ability.ToString()));
        return effectDescription;
    }

    public override string Save() {
        return ((int)ability).ToString();
    }

    public override void Load(WorldUnitData targetUnit, List<string> saveData) {
        ability = (SpecialAbility)System.Convert.ToInt32(saveData[0]);
        added = true;
        targetUnit.stats.AddAbility(ability);
        AddItself(targetUnit);
    }
}
