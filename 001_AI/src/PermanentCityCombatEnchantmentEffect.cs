using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
public class PermanentCityCombatEnchantmentEffect : SpellEffect
{
    public override IEnumerator Apply(WFCity targetCity, SpellResolutionResults resResults)
    {
        if (!added)
        {
            added = true;
            AddItself(targetCity);
            targetCity.spellsToCastAtCombatStart.Add(spellID);
        }
        FinishApplying();
        yield break;
    }

    public override void Remove(WFCity target)
    {
        if (added)
        {
            target.spellsToCastAtCombatStart.Remove(spellID);
        }
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectCastCombatEnchantment";
            effectDescription.args.Clear();
            effectDescription.args.Add(SpellManager.tacticalSpellDictionary[spellID].spellName);
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectCastCombatEnchantment";
        effectDescription.args.Clear();
        effectDescription.args.Add(SpellManager.tacticalSpellDictionary[spellID].spellName);
        return effectDescription;
    }

    public override string Save()
    {
        return spellID.ToString();
    }

    public override void Load(WFCity targetCity, List<string> saveData)
    {
        AddItself(targetCity);
        targetCity.spellsToCastAtCombatStart.Add(Convert.ToInt32(saveData[0]));
        added = true;
    }

    public int spellID;

    [XmlIgnore]
    public int selectedPlaneID;
}
