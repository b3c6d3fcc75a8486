/*
 * Casts a strategic spell on world tiles, keeps the spell entries it adds, and runs their per-turn
 * work. FirstCast checks countermagic, registers the container on the current lord's temporary or
 * permanent tile list, runs Cast on all targets and then takes the spell off the caster; Recast
 * runs Cast for one tile. Each turn, Upkeep starts OnTurnStart for every managed tile. It then
 * charges mana upkeep for a permanent enchantment or counts down a temporary one's duration,
 * calling Remove when either runs out. Save writes the spell values, the failed tiles and each
 * managed tile's effects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class GlobalTileEnchantmentContainer : GlobalEnchantmentContainer
{
  

    public List<WorldTileData> originalTargets = new List<WorldTileData>();

    public List<WorldTileData> failedTargets = new List<WorldTileData>();

    /// <summary>
    /// Maps each tile to the entry added to that tile's activeSpells; Upkeep, Remove and Save all
    /// iterate it.
    /// </summary>
    public Dictionary<WorldTileData, StrategicSpell> managedSpells = new Dictionary<WorldTileData, StrategicSpell>();


    public GlobalTileEnchantmentContainer() { }

    public GlobalTileEnchantmentContainer(List<WorldTileData> targetTiles, StrategicSpell spell,bool temporary=false)
    {
        isTemporary = temporary;
        this.spell = spell.Clone();
        // Keeps the caller's list by reference rather than copying it.
        originalTargets = targetTiles;
    }

    public void FirstCast()
    {
        if (!spell.PassedCountermagic())
        {
            spell.RemoveFromLord();
            return;
        }


        owner = WorldTurnManager.currentFaction as WorldSorcererLord;



        spell.container = this;
        if (isTemporary)
        {
            (WorldTurnManager.currentFaction as WorldSorcererLord).temporaryTileEnchantments.Add(this);
        }
        else
        {
            (WorldTurnManager.currentFaction as WorldSorcererLord).globalTileEnchantments.Add(this);
        }

        SpellManager.Me.StartCoroutine(Cast(originalTargets));
        // Cast has no yield before its end, so every target has already been handled by the time
        // this line runs.
        spell.RemoveFromLord();
    }

    public void Recast(WorldTileData tile)
    {
        // A one-tile list lets Recast reuse Cast; the tile's result replaces any earlier
        // managedSpells entry for it.
        List<WorldTileData> tempList = new List<WorldTileData>();
        tempList.Add(tile);
        SpellManager.Me.StartCoroutine(Cast(tempList));
    }



    public override void Upkeep()
    {

        foreach (KeyValuePair<WorldTileData, StrategicSpell> aSpell in managedSpells)
        {

            // Each managed entry starts its turn-start logic on its own tile before the payment or
            // countdown below.
            SpellManager.Me.StartCoroutine(aSpell.Value.OnTurnStart(aSpell.Key));
        }
        if (!isTemporary)
        {
            // Payment needs strictly more crystals than the cost: with 5 crystals and a cost of 5,
            // the enchantment is removed instead of paid for.
            if (((WorldSorcererLord)WorldTurnManager.currentFaction).manaCrystals > spell.manaUpkeepCost)
                ((WorldSorcererLord)WorldTurnManager.currentFaction).manaCrystals -= spell.manaUpkeepCost;
            else
            {
                killMe = true;
                Remove();
            }
        }
        else
        {
            // Post-decrement compares the old value: a duration of 1 survives this turn and
            // becomes 0, and the next Upkeep sees 0 and removes the enchantment.
            if (spell.duration-- <= 0)
            {
                killMe = true;
                Remove();
            }
        }
        
    }

    public IEnumerator Cast(List<WorldTileData> targets)
    {
        //for the targets in the parameter, go through each one and apply the effect. 

        foreach (WorldTileData tile in targets)
        {
            // The visual starts for every target, including tiles that end up in failedTargets.
            SpellManager.Me.StartCoroutine(SpellManager.ApplyVisual(VisualType.Instant, tile, spell));
            StrategicSpell temporarySpell = spell.Clone();
            temporarySpell.HandleOverload();

            SpellResolutionInformation spellToResolve = temporarySpell.PrepareSpellInformation();

            // The tile receives an empty clone of the overload-handled copy, and the loop below
            // makes that entry the parent of every effect.
            tile.activeSpells.Add(temporarySpell.EmptyClone());
            List<SpellEffect> tempList = new List<SpellEffect>();
            foreach (SpellEffect ef in temporarySpell.effects)
            {
                tempList.Add(ef.Clone());
            }
            foreach (SpellEffect ef in tempList)
            {
                ef.strategicSpellParent = (StrategicSpell)tile.activeSpells[tile.activeSpells.Count - 1];
                // StartCoroutine runs each Apply up to its first yield, so the empty-effects check
                // below sees only what happened before that point.
                WorldArmyManager.Me.StartCoroutine(ef.Apply(tile));
            }


            //if nothing happened
            if (tile.activeSpells[tile.activeSpells.Count - 1].effects.Count == 0)
            {
                // An entry left with zero effects is taken back off the tile and the tile is
                // recorded as failed.
                tile.activeSpells.RemoveAt(tile.activeSpells.Count - 1);
                failedTargets.Add(tile);
            }
            else
            {
                // The indexer replaces any earlier entry for this tile, for example after a
                // Recast.
                managedSpells[tile] = tile.activeSpells[tile.activeSpells.Count - 1];
            }

            if (WorldGlobal.currentSpell != null)
            {
                WorldGlobal.currentSpell.currentCastCost = 0;
                WorldGlobal.currentSpell = null;
                WorldGlobal.abilityCaster = null;
            }
            WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
        }
        yield break;
    }

    public override void Remove()
    {
        // Undoes each managed effect on its tile, then hands the rest of the teardown to
        // base.Remove.
        foreach (KeyValuePair<WorldTileData, StrategicSpell> aSpell in managedSpells)
        {
            foreach (SpellEffect effect in aSpell.Value.effects)
            {
                effect.Remove(aSpell.Key);
            }
        }
        killMe = true;
        base.Remove();
    }

    public override List<string> Save()
    {
        

        List<string> lines = new List<string>();
        StringBuilder builder = new StringBuilder();
        // The first line has the same layout as the other containers: "Spell= " followed by id,
        // overload count, DC, isTemporary (True or False) and duration.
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
            foreach (WorldTileData unit in failedTargets)
            {
                // Each failed tile is written as x, y and plane id, each followed by a space.
                builderString += unit.x + " " + unit.y + " " + unit.plane.id + " ";
            }
            lines.Add(builderString);
        }
        foreach (var unit in managedSpells)
        {
            // Each managed tile becomes a block: a header with its coordinates and plane id ending
            // in "= {", then one localID=saved-effect line per effect, then a closing brace.
            lines.Add(unit.Key.x + " " + unit.Key.y + " " + unit.Key.plane.id + "= {");
            foreach (var eff in unit.Value.effects)
            {
                string line = eff.localID + "=" + eff.Save();
                lines.Add(line);
            }
            lines.Add("}");
        }
        return lines;
    }


}
/// <summary>
/// Plain holder, with no logic, for a saved tile enchantment: scalar spell values, the failed tiles
/// and one entry per managed tile.
/// </summary>
public class SavedTileEnchantmentContainer
{
    public int spellID;
    public int infusionCount;
    public int DC;
    public bool isTemporary;
    public int duration;
    public List<WorldTileData> failedTargets = new List<WorldTileData>();
    public List<SingleManagedTileEnchantment> managedSpells = new List<SingleManagedTileEnchantment>();
    public SavedTileEnchantmentContainer()
    {

    }
}

/// <summary>
/// One managed tile, a position value and its list of EfectLocalID_SavedEffectPair entries.
/// </summary>
public class SingleManagedTileEnchantment
{
    public WorldTileData tile;
    public int spellPositionOnUnit;
    public List<EfectLocalID_SavedEffectPair> savedSpells = new List<EfectLocalID_SavedEffectPair>();

    public SingleManagedTileEnchantment()
    {

    }
}
