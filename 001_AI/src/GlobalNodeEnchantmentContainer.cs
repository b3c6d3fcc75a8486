/*
 * Casts a strategic spell on a list of map nodes and tracks what it did to each one. FirstCast
 * checks countermagic, records the current faction as owner and registers the container on that
 * lord's temporary or permanent node list. It then starts Cast on the original targets, and Recast
 * runs Cast again for a single node. Cast puts each node either in failedTargets or in
 * managedSpells, keyed to the spell entry it added to the node. Remove and Save walk managedSpells
 * to undo or write those entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class GlobalNodeEnchantmentContainer : GlobalEnchantmentContainer
{
  

    public List<WFNode> originalTargets = new List<WFNode>();

    /// <summary>
    /// Nodes whose added spell entry still had no effects once Cast had started them; Save writes
    /// these on the Failed= line.
    /// </summary>
    public List<WFNode> failedTargets = new List<WFNode>();

    /// <summary>
    /// One spell entry per affected node; the same object sits in that node's activeSpells, which
    /// is how Remove finds it and takes it out.
    /// </summary>
    public Dictionary<WFNode, StrategicSpell> managedSpells = new Dictionary<WFNode, StrategicSpell>();


    public GlobalNodeEnchantmentContainer() { }

    public GlobalNodeEnchantmentContainer(List<WFNode> targetUnits, StrategicSpell spell, bool temporary=false)
    {
        isTemporary = temporary;
        this.spell = spell.Clone();
        // Keeps the caller's list by reference, so the caller and this container share any later
        // changes to it.
        originalTargets = targetUnits;
    }

    public void FirstCast()
    {
        // A countered spell is only taken off the casting lord; nothing is registered or applied.
        if (!spell.PassedCountermagic())
        {
            spell.RemoveFromLord();
            return;
        }


        owner = WorldTurnManager.currentFaction as WorldSorcererLord;



        spell.container = this;

        if (isTemporary)
        {
            (WorldTurnManager.currentFaction as WorldSorcererLord).temporaryNodeEnchantments.Add(this);
        }
        else
        {
            (WorldTurnManager.currentFaction as WorldSorcererLord).globalNodeEnchantments.Add(this);
        }
        // Cast has no yield until its end, so StartCoroutine runs it for every node before
        // returning.
        SpellManager.Me.StartCoroutine(Cast(originalTargets));

    }

    public void Recast(WFNode node)
    {
        // A one-node list lets Recast reuse Cast; the node's result joins failedTargets or
        // replaces its entry in managedSpells.
        List<WFNode> tempNodes = new List<WFNode>();
        tempNodes.Add(node);
        SpellManager.Me.StartCoroutine(Cast(tempNodes));
    }

    public IEnumerator Cast(List<WFNode> nodes)
    {
        //for the targets in the parameter, go through each one and apply the effect. 

        foreach (WFNode node in nodes)
        {
            // Each node works from its own clone with HandleOverload applied, and the effects
            // applied are clones taken from it.
            GeneralSpell temporarySpell = spell.Clone();
            temporarySpell.HandleOverload();
            node.activeSpells.Add(spell.EmptyClone());
            List<SpellEffect> tempList = new List<SpellEffect>();
            foreach (SpellEffect ef in temporarySpell.effects)
            {
                tempList.Add(ef.Clone());
            }
            foreach (SpellEffect ef in tempList)
            {
                // StartCoroutine runs each Apply up to its first yield, so the empty-effects check
                // below sees only what Apply did before yielding.
                WorldArmyManager.Me.StartCoroutine(ef.Apply(node));
            }


            //if nothing happened
            if (node.activeSpells[node.activeSpells.Count - 1].effects.Count == 0)
            {
                // An entry left with zero effects counts as a failed cast: it is taken back off
                // the node and the node is recorded.
                node.activeSpells.RemoveAt(node.activeSpells.Count - 1);
                failedTargets.Add(node);
            }
            else
            {
                // The indexer overwrites any earlier entry for the same node, for example when
                // Recast hits a node that is already managed.
                managedSpells[node] = node.activeSpells[node.activeSpells.Count - 1];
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
        // Undoes each managed effect on its node, then drops the entry from that node's
        // activeSpells.
        foreach(KeyValuePair<WFNode,StrategicSpell> aSpell in managedSpells)
        {
            foreach(SpellEffect effect in aSpell.Value.effects)
            {
                effect.Remove(aSpell.Key);
            }
            aSpell.Key.activeSpells.Remove(aSpell.Value);
        }
        killMe = true;
        owner.globalNodeEnchantments.Remove(this);
        base.Remove();
    }

    public override List<string> Save()
    {

        List<string> lines = new List<string>();
        StringBuilder builder = new StringBuilder();
        // First line is "Spell= " followed by id, overload count, DC, isTemporary and duration
        // separated by spaces; a bool appends as True or False, giving for example "Spell= 7 1 12
        // False 3".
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


            // Each failed node adds its tile x, y and plane id, each followed by a space, so the
            // line ends with a trailing space.
            string builderString = "Failed= ";
            foreach (WFNode unit in failedTargets)
            {
                builderString += unit.tile.x + " " + unit.tile.y + " " + unit.tile.plane.id + " ";
            }
            lines.Add(builderString);
        }
        foreach (var unit in managedSpells)
        {
            // Each managed node becomes a block: a header with its tile coordinates and plane id
            // ending in "= {", then one localID=saved-effect line per effect, then a closing
            // brace.
            lines.Add(unit.Key.tile.x + " " + unit.Key.tile.y + " " + unit.Key.tile.plane.id + "= {");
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
/// Plain holder, with no logic, for a saved node enchantment: five scalar fields matching in number
/// the five values Save writes after "Spell= ", plus the failed nodes and one entry per managed
/// node.
/// </summary>
public class SavedNodeEnchantmentContainer
{
    public int spellID;
    public int infusionCount;
    public int DC;
    public bool isTemporary;
    public int duration;
    public List<WFNode> failedTargets = new List<WFNode>();
    public List<SingleManagedNodeEnchantment> managedSpells = new List<SingleManagedNodeEnchantment>();
    public SavedNodeEnchantmentContainer()
    {

    }
}

/// <summary>
/// One managed node, a position value and its list of EfectLocalID_SavedEffectPair entries.
/// </summary>
public class SingleManagedNodeEnchantment
{
    public WFNode node;
    public int spellPosition;
    public List<EfectLocalID_SavedEffectPair> savedSpells = new List<EfectLocalID_SavedEffectPair>();

    public SingleManagedNodeEnchantment()
    {

    }
}
