using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
public class ChaosChannelsEffect : SpellEffect
{
    public int randomOption;
    [XmlIgnore]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;

    public override IEnumerator Apply(WorldUnitData targetUnit, SpellResolutionResults resResults = null)
    {
        if (!added)
            if (SpellManager.CheckResolution(targetUnit, resResults, savedBehaviour))
            {
                randomOption = UnityEngine.Random.Range(1, 4);
                ChaosChannels(randomOption, targetUnit);
                AddItself(targetUnit);
            }

        added = true;
        FinishApplying();
        yield break;
    }

    public void ChaosChannels(int option, WorldUnitData targetUnit)
    {
        switch (option)
        {
            case 1:
                targetUnit.stats.armorClassInfo.armorBonus += 2;
                targetUnit.stats.RefreshStats();
                break;
            case 2:
                targetUnit.stats.AddAbility(SpecialAbility.Flying);
                break;
            case 3:
                DamageDie die = new DamageDie();
                die.damageType = DamageType.Fire;
                die.count = 1;
                die.dieType = 6;
                targetUnit.stats.enchantedWeaponBonuses.Add(die);
                break;
            default:
                break;
        }
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.args.Clear();
            effectDescription.key = "effectChaosChannelsApplied";
            string description = string.Empty;
            switch (randomOption)
            {
                case 1:
                    description = string.Format(Localization.Localize("effectArmorClass"), "+2");
                    break;
                case 2:
                    description = string.Format(Localization.Localize("effectAddAbility"), Localization.Localize(SpecialAbility.Flying.ToString()));
                    break;
                case 3:
                    description = string.Format(Localization.Localize("effectEnchantedWeapon"), "\n1d6" + Localization.Localize(DamageType.Fire.ToString()));
                    break;
                default:
                    break;
            }
            effectDescription.args.Add(description);
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.args.Clear();
        effectDescription.key = "effectChaosChannels";
        return effectDescription;
    }

    public override string Save()
    {
        string text = string.Empty;
        text += randomOption.ToString();
        return text;
    }

    public override void Load(WorldUnitData targetUnit, List<string> saveData)
    {
        added = true;
        randomOption = System.Convert.ToInt32(saveData[0]);
        AddItself(targetUnit);
        ChaosChannels(randomOption, targetUnit);
    }
}
