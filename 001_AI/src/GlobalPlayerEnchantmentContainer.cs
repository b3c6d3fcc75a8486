/*
 * Casts a strategic spell on sorcerer lords and tracks which lords it affects. FirstCast checks
 * countermagic, keeps only the targets that pass the diplomacy check and calls ModifyDiplomacy. It
 * then registers the container on the casting lord's temporary or permanent list and starts Cast.
 * Cast rolls spell resistance for each lord, adds a spell entry to every lord that does not
 * resist, and sorts each lord into managedSpells or failedTargets. Afterwards it may wait for the
 * dispel panel, takes the spell off the caster, and removes the container at once for a
 * zero-duration, non-infinite spell. ChangeOwner removes everything and casts a fresh container
 * for the new owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class GlobalPlayerEnchantmentContainer : GlobalEnchantmentContainer
{
  

    public List<WorldSorcererLord> originalTargets = new List<WorldSorcererLord>();

    /// <summary>
    /// Lords whose added entry ended with no effects; lords skipped by spell resistance are not
    /// added here.
    /// </summary>
    public List<WorldSorcererLord> failedTargets = new List<WorldSorcererLord>();

    /// <summary>
    /// Entry object added to each affected lord's spellsAffectingLord; Save writes that entry's
    /// index in the list.
    /// </summary>
    public Dictionary<WorldSorcererLord, StrategicSpell> managedSpells = new Dictionary<WorldSorcererLord, StrategicSpell>();


    public GlobalPlayerEnchantmentContainer() { }

    public GlobalPlayerEnchantmentContainer(List<WorldSorcererLord> targetLords, StrategicSpell spell, bool temporary=false)
    {
        isTemporary = temporary;
        this.spell = spell.Clone();
        // Keeps the caller's list by reference, so the removals in FirstCast also change the
        // caller's list.
        originalTargets = targetLords;
    }

    //cast the spell an remove it from the spell page
    public void FirstCast()
    {
        if (!spell.PassedCountermagic())
        {
            spell.RemoveFromLord();
            return;
        }


        owner = WorldTurnManager.currentFaction as WorldSorcererLord;
        // Walks backwards so that RemoveAt does not shift the entries not yet visited.
        for (int i = originalTargets.Count - 1; i >= 0; i--)
        {

            // A lord is added to possibleFactions only once, and only if the diplomacy check
            // allows the spell against it; a lord already present is kept without a second check.
            if (!possibleFactions.Contains(originalTargets[i]) && SpellManager.CheckSpellDiplomacy(spell, owner, originalTargets[i]))
            {
                possibleFactions.Add(originalTargets[i]);
            }

            // Targets that never entered possibleFactions are dropped before Cast sees the list.
            if (!possibleFactions.Contains(originalTargets[i]))
            {
                originalTargets.RemoveAt(i);
            }
        }
        ModifyDiplomacy();
        spell.container = this;
        if (isTemporary)
        {
            (WorldTurnManager.currentFaction as WorldSorcererLord).temporaryPlayerEnchantments.Add(this);
        }
        else
        {
            (WorldTurnManager.currentFaction as WorldSorcererLord).globalPlayerEnchantments.Add(this);
        }

        // Unlike the node and tile forms, Cast here can yield while the dispel panel is open, so
        // the code after its loop may finish on later frames.
        SpellManager.Me.StartCoroutine(Cast(originalTargets));


    }

    public IEnumerator Cast(List<WorldSorcererLord> lords)
    {
        //for the targets in the parameter, go through each one and apply the effect. 

        foreach (WorldSorcererLord lord in lords)
        {
            GeneralSpell temporarySpell = spell.Clone();
            temporarySpell.HandleOverload();
            // Resistance applies only to a lord other than the owner whose SpellResistance flag is
            // positive. Range(1, 21) returns 1 to 20: with resistance 15 and DC 8, rolls of 1 to 6
            // give 9 to 14 and the lord is skipped, while rolls of 7 and up give 15 or more and
            // the spell proceeds.
            if (lord.flags[(int)LocalFlag.SpellResistance] > 0 && lord != owner && UnityEngine.Random.Range(1, 21) + spell.DC < lord.flags[(int)LocalFlag.SpellResistance])
            {
                continue;
            }
            // The entry is cloned from the stored spell, while the effects come from the
            // overload-handled clone.
            lord.spellsAffectingLord.Add(spell.EmptyClone());
            List<SpellEffect> tempList = new List<SpellEffect>();
            foreach (SpellEffect ef in temporarySpell.effects)
            {
                tempList.Add(ef.Clone());
            }
            foreach (SpellEffect ef in tempList)
            {
                // Each effect gets the clone as its parent before its Apply starts.
                ef.strategicSpellParent = (StrategicSpell)temporarySpell;
                WorldArmyManager.Me.StartCoroutine(ef.Apply(lord));
            }

            //if nothing happened
            if (lord.spellsAffectingLord[lord.spellsAffectingLord.Count - 1].effects.Count == 0)
            {
                // An entry left without effects is taken back off the lord and the lord is counted
                // as failed; otherwise the entry is stored for Remove and Save.
                lord.spellsAffectingLord.RemoveAt(lord.spellsAffectingLord.Count - 1);
                failedTargets.Add(lord);
            }
            else
            {
                managedSpells[lord] = lord.spellsAffectingLord[lord.spellsAffectingLord.Count - 1];
            }

            if (WorldGlobal.currentSpell != null)
            {
                WorldGlobal.currentSpell.currentCastCost = 0;
                WorldGlobal.currentSpell = null;
                WorldGlobal.abilityCaster = null;
            }

        }

        // When a human-controlled faction casts a spell flagged waitForRemoval, this polls every
        // 0.1 seconds until the dispel panel closes.
        if (spell.waitForRemoval && WorldTurnManager.currentFaction.isControledByPlayer)
            while (WorldGUI.dispelPanel.gameObject.activeSelf)
                yield return new WaitForSeconds(0.1f);

        WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
        spell.RemoveFromLord();
        // Zero duration without infinite marks an instant spell, so its effects are undone and the
        // container unregistered right after casting.
        if (spell.duration == 0 && !spell.infinite)
        {
            spell.container.Remove();
            owner.globalPlayerEnchantments.Remove(this);

        }



        WorldGlobal.currentSpell = null;
        WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
    }



    public override List<string> Save()
    {
        List<string> lines = new List<string>();
        StringBuilder builder = new StringBuilder();
        builder.Append("Spell= ");
        builder.Append(spell.id);
        builder.Append(" ");
        builder.Append(spell.overloadCount);
        builder.Append(" ");
        builder.Append(spell.DC);
        builder.Append(" ");
        builder.Append(isTemporary);
        builder.Append(" ");
        builder.Append(spell.duration);
        lines.Add(builder.ToString());
        if (failedTargets.Count > 0)
        {
            string builderString = "Failed= ";
            foreach (WorldSorcererLord unit in failedTargets)
            {
                builderString += unit.factionID + " ";
            }
            lines.Add(builderString);
        }
        
        foreach (var lord in managedSpells)
        {
            // The header holds the lord's faction id and the managed entry's index in
            // spellsAffectingLord, for example "3 0= {"; IndexOf gives -1 if the entry is no
            // longer in that list.
            lines.Add(lord.Key.factionID + " " + lord.Key.spellsAffectingLord.IndexOf(lord.Value) + "= {");
            foreach (var eff in lord.Value.effects)
            {
                string line = eff.localID + "=" + eff.Save();
                lines.Add(line);
            }
            lines.Add("}");
        }
        return lines;
    }

    public override void Remove()
    {
        // Undoes every managed effect on its lord, then empties managedSpells so that a later Save
        // writes no lord blocks.
        foreach (KeyValuePair<WorldSorcererLord, StrategicSpell> aSpell in managedSpells)
        {
            foreach (SpellEffect effect in aSpell.Value.effects)
            {
                effect.Remove(aSpell.Key);
            }
        }
        managedSpells.Clear();
        killMe = true;
        owner.globalPlayerEnchantments.Remove(this);
    }

    public override void ChangeOwner(WorldSorcererLord newOwner)
    {
        // The clone is taken first, before Remove undoes the effects and unregisters this
        // container.
        StrategicSpell newSpell = spell.Clone();
        //remove all effects and the container so the game doesn't fuck up
        Remove();
        owner.globalPlayerEnchantments.Remove(this);

        List<WorldSorcererLord> targets = new List<WorldSorcererLord>();
        // The target type decides the new target list: Caster recasts on the new owner alone, and
        // AllOtherLords on every sorcerer except the new owner; any other type is removed and not
        // recast.
        switch (spell.target)
        {

            case worldTargetEnum.Caster:
                targets.Add(newOwner);
                GlobalPlayerEnchantmentContainer c = new GlobalPlayerEnchantmentContainer(targets, newSpell);
                // The new container goes through FirstCast, so countermagic and the diplomacy
                // filter apply again.
                c.FirstCast();
                break;
            case worldTargetEnum.AllOtherLords:
                foreach (WorldSorcererLord lord in WorldTurnManager.Sorcerers)
                {
                    if (lord == newOwner)
                        continue;
                    targets.Add(lord);
                }
                GlobalPlayerEnchantmentContainer c2 = new GlobalPlayerEnchantmentContainer(targets, newSpell);
                c2.FirstCast();
                break;
        }
    }



}

/// <summary>
/// Plain holder, with no logic, for a saved lord enchantment: scalar spell values, the failed lords
/// and one entry per managed lord.
/// </summary>
public class SavedLordEnchantmentContainer
{
    public int spellID;
    public int infusionCount;
    public int DC;
    public bool isTemporary;
    public int duration;
    public List<WorldSorcererLord> failedTargets = new List<WorldSorcererLord>();
    public List<SingleManagedLordEnchantment> managedSpells = new List<SingleManagedLordEnchantment>();
    public SavedLordEnchantmentContainer()
    {

    }
}

/// <summary>
/// One managed lord, a position value and its list of EfectLocalID_SavedEffectPair entries.
/// </summary>
public class SingleManagedLordEnchantment
{
    public WorldSorcererLord lord;
    public int spellPositionOnLord;
    public List<EfectLocalID_SavedEffectPair> savedSpells = new List<EfectLocalID_SavedEffectPair>();

    public SingleManagedLordEnchantment()
    {

    }
}
