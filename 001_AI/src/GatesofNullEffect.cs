using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public class GatesofNullEffect : SpellEffect {

    public float dispelModifier;
    public bool force;

    public GatesofNullEffect() {
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null)
        {
            int dispellerCost = targetTile.unit.currentTacticalSpells[targetTile.unit.currentTacticalSpells.Count - 1].manaCastCost;

            if (targetTile.unit.Stats.localFlags[23] > 0)
            {
                StrategicSpell spell = targetTile.unit.currentStrategicSpells.Find(a => a.effects.Find(b => b.GetType() == typeof(SpellLockEffect)) != null);

                if (force)
                {
                    spell.container.Remove();
                    for (int i = spell.container.owner.globalUnitEnchantments.Count; i > 0; --i)
                    {
                        if (spell.container.owner.globalUnitEnchantments[i - 1].killMe)
                            spell.container.owner.globalUnitEnchantments.RemoveAt(i - 1);
                    }
                    for (int i = spell.container.owner.temporaryUnitEnchantments.Count; i > 0; --i)
                    {
                        if (spell.container.owner.temporaryUnitEnchantments[i - 1].killMe)
                            spell.container.owner.temporaryUnitEnchantments.RemoveAt(i - 1);
                    }

                }
                else
                {
                    if (UnityEngine.Random.Range(1, 101) <= DispelPanel.GetDispelChance(dispellerCost, spell.manaCastCost, dispelModifier, BattleTurnControl.currentFaction as WorldSorcererLord, spell.container.owner))
                    {
                        spell.container.Remove();
                        for (int i = spell.container.owner.globalUnitEnchantments.Count; i > 0; --i)
                        {
                            if (spell.container.owner.globalUnitEnchantments[i - 1].killMe)
                                spell.container.owner.globalUnitEnchantments.RemoveAt(i - 1);
                        }
                        for (int i = spell.container.owner.temporaryUnitEnchantments.Count; i > 0; --i)
                        {
                            if (spell.container.owner.temporaryUnitEnchantments[i - 1].killMe)
                                spell.container.owner.temporaryUnitEnchantments.RemoveAt(i - 1);
                        }
                    }
                }
                FinishApplying();
                yield break;
            }
            for (int i = targetTile.unit.currentTacticalSpells.Count; i > 0; --i)
            {
                TacticalSpell lastSpell = targetTile.unit.currentTacticalSpells[i - 1];

                if (lastSpell.isCE)
                {
                    continue;
                }

                if (UnityEngine.Random.Range(1, 101) <= DispelPanel.GetDispelChance(dispellerCost, targetTile.unit.currentTacticalSpells[i - 1].manaCastCost, dispelModifier, BattleTurnControl.currentFaction as WorldSorcererLord, targetTile.unit.currentTacticalSpells[i - 1].spellOwner))
                {
                    lastSpell.RemoveSpell(targetTile);
                    targetTile.unit.currentTacticalSpells.Remove(lastSpell);
                }                
            }
            for (int i = targetTile.unit.worldUnit.defaultStrategicSpells.Count; i > 0; --i)
            {
                StrategicSpell lastSpell = targetTile.unit.worldUnit.defaultStrategicSpells[i - 1];

                if (lastSpell.isGlobal)
                    continue;

                if (UnityEngine.Random.Range(1, 101) <= DispelPanel.GetDispelChance(dispellerCost, lastSpell.manaCastCost, dispelModifier, BattleTurnControl.currentFaction as WorldSorcererLord, lastSpell.container.owner))
                {
                    lastSpell.container.Remove();
                    for (int j = lastSpell.container.owner.globalUnitEnchantments.Count; j > 0; --j)
                    {
                        if (lastSpell.container.owner.globalUnitEnchantments[j - 1].killMe)
                            lastSpell.container.owner.globalUnitEnchantments.RemoveAt(j - 1);
                    }
                    for (int j = lastSpell.container.owner.temporaryUnitEnchantments.Count; j > 0; --j)
                    {
                        if (lastSpell.container.owner.temporaryUnitEnchantments[j - 1].killMe)
                            lastSpell.container.owner.temporaryUnitEnchantments.RemoveAt(j - 1);
                    }
                }
            }
        }
        FinishApplying();

        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        if (force)
            effectDescription.key = "effectGatesofNull_forced";
        else
        {
            effectDescription.key = "effectGatesofNull";
            effectDescription.args.Clear();

            effectDescription.args.Add(dispelModifier.ToString());
        }

        return effectDescription;
    }
}
