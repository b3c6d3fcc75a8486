using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[DesignerCategory("code")]
[DebuggerStepThrough]
[GeneratedCode("xsd", "2.0.50727.3038")]
public class PermanentCombatEnchantmentEffect : SpellEffect
{
    public override IEnumerator Apply(WorldSorcererLord lord)
    {
        if (!added)
        {
            added = true;
            selectedPlaneID = WorldMapControl.controledPlane.id;
            pcet = new PermanentCombatEnchantmentTemplate();
            pcet.spellID = spellID;
            pcet.spellOwner = (WorldTurnManager.currentFaction as WorldSorcererLord);
            WorldMapControl.controledPlane.CombatEnchantmentsToCast.Add(pcet);
            AddItself(lord);
        }
        yield break;
    }

    public override void Remove(WorldSorcererLord lord)
    {
        if (added)
        {
            WorldUniverse.planes.Find((WorldPlaneData a) => a.id == selectedPlaneID).CombatEnchantmentsToCast.Remove(pcet);
        }
        appliedOnce = false;
    }

    public override bool AppliedEffectInfo()
    {
        if (added)
        {
            effectDescription.key = "effectCastCombatEnchantment";
            effectDescription.args.Clear();
            effectDescription.args.Add(Localization.Localize(SpellManager.tacticalSpellDictionary[spellID].spellName));
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectCastCombatEnchantment";
        effectDescription.args.Clear();
        effectDescription.args.Add(Localization.Localize(SpellManager.tacticalSpellDictionary[spellID].spellName));
        return effectDescription;
    }

    public override string Save()
    {
        string text = string.Empty;
        return text + spellID.ToString() + " " + selectedPlaneID.ToString();
    }

    public override void Load(WorldSorcererLord targetLord, List<string> saveData)
    {
        AddItself(targetLord);
        selectedPlaneID = Convert.ToInt32(saveData[1]);
        spellID = Convert.ToInt32(saveData[0]);
        pcet = new PermanentCombatEnchantmentTemplate();
        pcet.spellID = spellID;
        pcet.spellOwner = targetLord;
        WorldUniverse.planes.Find((WorldPlaneData a) => a.id == selectedPlaneID).CombatEnchantmentsToCast.Add(pcet);
        added = true;
    }

    public int spellID;

    [XmlIgnore]
    public int selectedPlaneID;

    [XmlIgnore]
    private PermanentCombatEnchantmentTemplate pcet;
}
