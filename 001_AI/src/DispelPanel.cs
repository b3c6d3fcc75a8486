/*
 * Builds and runs a modal list of dispellable enchantments, then rolls the dispel against the
 * chosen one. The static entry points start the panel coroutines on the WorldCombatManager
 * singleton, so callers can yield until the choice has been handled. Each list fills the grid with
 * DispelTemplate rows whose chance comes from GetDispelChance. It then waits by polling the static
 * clicked flag and reads the static lastSpell and lastAction. On a dispel, the row's spellT or
 * spellS decides whether a tactical spell is removed from the unit or a strategic container is
 * removed and its owner's lists are purged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DispelPanel : MonoBehaviour
{
    /// <summary>
    /// Prefab that is cloned once for each listed enchantment.
    /// </summary>
    public DispelTemplate dispelTemplate;
    public UIGrid grid;
    public GameObject dispelButton;

    /// <summary>
    /// Static, so the world and battle panel instances and the rows all share one selection; it is
    /// cleared whenever a panel is enabled.
    /// </summary>
    public static DispelTemplate lastSpell;
    /// <summary>
    /// Read after the click to tell a dispel from any other action; only DispelWindowEnum.dispel
    /// together with a selected row leads to a roll.
    /// </summary>
    public static DispelWindowEnum lastAction = DispelWindowEnum.dispel;
    /// <summary>
    /// Polled by WaitForButtonClick; the coroutine stays suspended until something sets this to
    /// true.
    /// </summary>
    public static bool clicked = false;

    /// <summary>
    /// Resets the shared selection and click flag so that a previous window's choice cannot end the
    /// next wait at once.
    /// </summary>
    void OnEnable()
    {
        lastSpell = null;
        clicked = false;
    }

    /// <summary>
    /// Runs the battle panel's unit list as a coroutine on the WorldCombatManager singleton;
    /// yielding on it returns only after the player's choice has been handled.
    /// </summary>
    public static IEnumerator ShowDispelWindow(BattleUnit targetUnit, float dispelModifier, int dispellerCost, BattleUnit dispellerUnit = null, bool force = false)
    {
        yield return Singleton<WorldCombatManager>.Me.StartCoroutine(
            BattleGUI.me.dispelPanel.ShowUnitDispelWindow(targetUnit, dispelModifier, dispellerCost, dispellerUnit, force)
        );
    }

    /// <summary>
    /// World-map counterpart, which lists global enchantments on WorldGUI's panel.
    /// </summary>
    public static IEnumerator ShowGEDispelWindow(float dispelModifier, int dispellerCost, bool force = false)
    {
        yield return Singleton<WorldCombatManager>.Me.StartCoroutine(WorldGUI.dispelPanel.ShowGlobalEnchantments(dispelModifier, dispellerCost,force));
    }

    /// <summary>
    /// Activating the object first runs OnEnable when the panel was inactive, which clears stale
    /// selection state before the new rows are offered.
    /// </summary>
    public IEnumerator ShowGlobalEnchantments(float dispelModifier, int dispellerCost, bool force = false)
    {
        gameObject.SetActive(true);
        // Old rows are destroyed immediately so that the grid repositions only the new ones.
        Utils.DestroyChildrenImmidiate(grid.transform);
        var list = new List<GlobalEnchantmentContainer>();
        foreach (var s in WorldTurnManager.Sorcerers)
        {
            // The enchantments of the faction whose turn it is are skipped, so only other
            // sorcerers' spells are offered.
            if(s == WorldTurnManager.currentFaction as WorldSorcererLord)
                continue;

            list.AddRange(s.globalCityEnchantments.Cast<GlobalEnchantmentContainer>());
            list.AddRange(s.globalNodeEnchantments.Cast<GlobalEnchantmentContainer>());
            list.AddRange(s.globalPlayerEnchantments.Cast<GlobalEnchantmentContainer>());
            list.AddRange(s.globalTileEnchantments.Cast<GlobalEnchantmentContainer>());
            list.AddRange(s.globalUnitEnchantments.Cast<GlobalEnchantmentContainer>());
        }
        // Only containers whose spell is flagged isGlobal are kept; the other entries from the
        // five lists are dropped here.
        list = list.Where(a => a.spell.isGlobal).ToList();
        foreach (var a in list)
        {
            var newTemplate = Instantiate(dispelTemplate);
            newTemplate.spellS = null;
            newTemplate.spellT = null;
            newTemplate.nameLabel.text = Localization.Localize(a.spell.spellName);
            // The chance weighs the dispeller's cost against the spell's mana cast cost; the
            // owner's flags decide whether that cost counts double.
            newTemplate.dispelChance = GetDispelChance(dispellerCost, a.spell.manaCastCost, dispelModifier, BattleTurnControl.currentFaction as WorldSorcererLord,
                                                       a.owner);
            newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";

            // force pins the chance to 100, which the 1 to 100 roll below always meets.
            if (force)
            {
                newTemplate.dispelChance = 100;
                newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";
            }

            // After reparenting, scale and position are reset so the row lays out at grid size
            // instead of keeping its old world transform.
            newTemplate.transform.parent = grid.transform;
            newTemplate.transform.localScale = Vector3.one;
            newTemplate.transform.localPosition = Vector3.zero;

            newTemplate.spell = a.spell;
            newTemplate.spellIcon.spriteName = a.spell.spellName;

            // spellS is set for every row in this list, so a successful roll always takes the
            // container removal path.
            newTemplate.spellS = a.spell;
            // Hooks the row to this panel's drag panel so that dragging a row scrolls the list.
            newTemplate.dragContents.draggablePanel = GetComponent<UIDraggablePanel>();
        }

        grid.repositionNow = true;
        // Suspends until the clicked flag is set; the selection can change freely in the meantime.
        yield return StartCoroutine(WaitForButtonClick());
        if (lastAction == DispelWindowEnum.dispel && lastSpell != null)
        {
            // Integer Random.Range excludes its upper bound, so the roll runs from 1 to 100; a 40%
            // row succeeds on rolls 1 through 40.
            if (UnityEngine.Random.Range(1, 101) <= lastSpell.dispelChance)
            {
                if (lastSpell.spellS != null)
                {
                    // The owner is kept before Remove so that its lists can be purged of entries
                    // flagged killMe afterwards.
                    WorldSorcererLord x = lastSpell.spellS.container.owner;
                    lastSpell.spellS.container.Remove();

                    // Each list is walked from the end so that RemoveAt never shifts an entry that
                    // is still to be checked; the node and tile lists use RemoveAll instead.
                    var num = x.globalUnitEnchantments.Count;
                    while (num > 0)
                    {
                        if (x.globalUnitEnchantments[num - 1].killMe)
                        {
                            x.globalUnitEnchantments.RemoveAt(num - 1);
                        }
                        num--;
                    }

                    num = x.globalPlayerEnchantments.Count;
                    while (num > 0)
                    {
                        if (x.globalPlayerEnchantments[num - 1].killMe)
                        {
                            x.globalPlayerEnchantments.RemoveAt(num - 1);
                        }
                        num--;
                    }

                    num = x.globalCityEnchantments.Count;
                    while (num > 0)
                    {
                        if (x.globalCityEnchantments[num - 1].killMe)
                        {
                            x.globalCityEnchantments.RemoveAt(num - 1);
                        }
                        num--;
                    }

                    x.globalNodeEnchantments.RemoveAll(e => e.killMe);
                    x.globalTileEnchantments.RemoveAll(e => e.killMe);
                }
                // The result message is started without waiting on it, and the panel closes
                // straight after.
                StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, SimpleWindowType.OK, Vector2.one/2, "dispelSuccess"));
            }
            else
            {
                StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, SimpleWindowType.OK, Vector2.one/2, "dispelFailed"));
            }
        }
        else
        {
            // No dispel took place, so SpellManager is told to skip removal before the panel
            // closes.
            SpellManager.skipRemoval = true;
            gameObject.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A spell-locked unit offers only its strategic spell that carries SpellLockEffect. Otherwise
    /// it offers its tactical spells and the default strategic spells of its world unit, leaving
    /// out dispel spells, effectless spells, tactical spells flagged isCE and strategic spells
    /// flagged isGlobal.
    /// </summary>
    public IEnumerator ShowUnitDispelWindow(BattleUnit targetUnit, float dispelModifier, int dispellerCost, BattleUnit dispellerUnit = null, bool force = false)
    {
        gameObject.SetActive(true);
        Utils.DestroyChildrenImmidiate(grid.transform);

        if (targetUnit.Stats.localFlags[(int)StatsLocalFlags.SpellLock] > 0)
        {
            // Takes the first current strategic spell holding a SpellLockEffect; while the lock
            // holds, it is the only row offered.
            var spell = targetUnit.currentStrategicSpells.Find(a => a.effects.Find(b => b.GetType() == typeof(SpellLockEffect)) != null);
            var newTemplate = Instantiate(dispelTemplate);
            newTemplate.spellS = null;
            newTemplate.spellT = null;
            newTemplate.nameLabel.text = Localization.Localize(spell.spellName);

            // When a unit does the dispelling, no caster sorcerer is passed; otherwise the
            // battle's current faction counts as the caster.
            if (dispellerUnit != null)
            {
                newTemplate.dispelChance = GetDispelChance(dispellerCost, spell.manaCastCost, dispelModifier, null, spell.container.owner);
                newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";
            }
            else
            {
                newTemplate.dispelChance = GetDispelChance(dispellerCost, spell.manaCastCost, dispelModifier, BattleTurnControl.currentFaction as WorldSorcererLord,
                                                           spell.container.owner);
                newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";
            }
            if (force)
            {
                newTemplate.dispelChance = 100;
                newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";
            }

            newTemplate.transform.parent = grid.transform;
            newTemplate.transform.localScale = Vector3.one;
            newTemplate.transform.localPosition = Vector3.zero;

            newTemplate.spell = spell;
            // The lock row is strategic, so a success removes its container.
            newTemplate.spellS = spell;
            newTemplate.spellIcon.spriteName = spell.spellName;
            newTemplate.dragContents.draggablePanel = GetComponent<UIDraggablePanel>();
        }
        else
        {
            foreach (var spell in targetUnit.currentTacticalSpells)
            {
                // Spells that carry a DispelEffect, or that have no effects at all, are never
                // listed.
                if (spell.effects.Find(a => (a.GetType() == typeof(DispelEffect))) != null || spell.effects.Count == 0)
                    continue;
                if (spell.isCE)
                {
                    continue;
                }
                var newTemplate = Instantiate(dispelTemplate);
                newTemplate.spellS = null;
                newTemplate.spellT = null;
                newTemplate.nameLabel.text = Localization.Localize(spell.spellName);
                if (dispellerUnit != null)
                {
                    newTemplate.dispelChance = GetDispelChance(dispellerCost, spell.manaCastCost, dispelModifier, null, spell.spellOwner);
                    newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";
                }
                else
                {
                    newTemplate.dispelChance = GetDispelChance(dispellerCost, spell.manaCastCost, dispelModifier, BattleTurnControl.currentFaction as WorldSorcererLord,
                                                               spell.spellOwner);
                    newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";
                }

                if (force)
                {
                    newTemplate.dispelChance = 100;
                    newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";
                }

                newTemplate.transform.parent = grid.transform;
                newTemplate.transform.localScale = Vector3.one;
                newTemplate.transform.localPosition = Vector3.zero;

                newTemplate.spell = spell;
                // spellT routes a successful roll to RemoveSpell on the unit's tile.
                newTemplate.spellT = spell;
                newTemplate.spellIcon.spriteName = spell.spellName;
                newTemplate.dragContents.draggablePanel = GetComponent<UIDraggablePanel>();
            }
            // The default strategic spells of the unit's world unit are listed as strategic rows.
            foreach (var spell in targetUnit.worldUnit.defaultStrategicSpells)
            {
                if (spell.effects.Find(a => (a.GetType() == typeof(DispelEffect))) != null || spell.effects.Count == 0)
                    continue;
                if (spell.isGlobal)
                {
                    continue;
                }

                var newTemplate = Instantiate(dispelTemplate);
                newTemplate.spellS = null;
                newTemplate.spellT = null;
                newTemplate.nameLabel.text = Localization.Localize(spell.spellName);
                if (dispellerUnit != null)
                {
                    newTemplate.dispelChance = GetDispelChance(dispellerCost, spell.manaCastCost, dispelModifier, null, spell.container.owner);
                    newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";
                }
                else
                {
                    newTemplate.dispelChance = GetDispelChance(dispellerCost, spell.manaCastCost, dispelModifier, BattleTurnControl.currentFaction as WorldSorcererLord,
                                                               spell.container.owner);
                    newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";
                }

                if (force)
                {
                    newTemplate.dispelChance = 100;
                    newTemplate.chanceLabel.text = newTemplate.dispelChance.ToString() + "%";
                }

                newTemplate.transform.parent = grid.transform;
                newTemplate.transform.localScale = Vector3.one;
                newTemplate.transform.localPosition = Vector3.zero;

                newTemplate.spell = spell;
                newTemplate.spellS = spell;
                newTemplate.spellIcon.spriteName = spell.spellName;
                newTemplate.dragContents.draggablePanel = GetComponent<UIDraggablePanel>();
            }
        }
        grid.repositionNow = true;
        yield return StartCoroutine(WaitForButtonClick());
        if (lastAction == DispelWindowEnum.dispel && lastSpell != null)
        {
            if (UnityEngine.Random.Range(1, 101) <= lastSpell.dispelChance)
            {
                if (lastSpell.spellT != null)
                {
                    // The tactical spell is undone on the unit's tile and then dropped from the
                    // unit's current list.
                    lastSpell.spellT.RemoveSpell(targetUnit.position.Tile, false);
                    targetUnit.currentTacticalSpells.Remove(lastSpell.spell as TacticalSpell);
                }
                else
                {
                    // The container is captured before Remove so that its owner's unit and
                    // temporary unit lists can be purged backwards of entries flagged killMe.
                    var geContainer = lastSpell.spellS.container;
                    lastSpell.spellS.container.Remove();
                    
                    var num = geContainer.owner.globalUnitEnchantments.Count;
                    while (num > 0)
                    {
                        if (geContainer.owner.globalUnitEnchantments[num - 1].killMe)
                        {
                            geContainer.owner.globalUnitEnchantments.RemoveAt(num - 1);
                        }
                        num--;
                    }

                    var num2 = geContainer.owner.temporaryUnitEnchantments.Count;
                    while (num2 > 0)
                    {
                        if (geContainer.owner.temporaryUnitEnchantments[num2 - 1].killMe)
                        {
                            geContainer.owner.temporaryUnitEnchantments.RemoveAt(num2 - 1);
                        }
                        num2--;
                    }
                }
                StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(1, SimpleWindowType.OK, Vector2.one/2, "dispelSuccess"));
            }
            else
            {
                StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(1, SimpleWindowType.OK, Vector2.one/2, "dispelFailed"));
            }
            gameObject.SetActive(false);
        }
        else
        {
            SpellManager.skipRemoval = true;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns a whole percentage, cost*mod / (cost*mod + targetCost) * 100. With dispellerCost 50,
    /// modifier 1 and targetCost 50 this gives 50. If the owner's flag at index 9 is positive,
    /// targetCost is doubled, giving 50/150*100 = 33.33.
    /// </summary>
    public static int GetDispelChance(int dispellerCost, int targetCost, float dispelModifier, WorldSorcererLord caster = null, WorldSorcererLord spellOwner = null)
    {
        float realChance = 0;
        if(spellOwner != null && spellOwner.flags[9] > 0)
        {
            realChance = dispellerCost * dispelModifier / (dispellerCost * dispelModifier + targetCost * 2) * 100;
        }
        else
        {
            realChance = dispellerCost * dispelModifier / (dispellerCost * dispelModifier + targetCost) * 100;
        }
        // The cast truncates toward zero, so 33.33 becomes 33 and 99.9 becomes 99.
        return (int) (realChance);
    }

    /// <summary>
    /// Polls every tenth of a second rather than every frame and ends only when clicked becomes
    /// true.
    /// </summary>
    public IEnumerator WaitForButtonClick()
    {
        while (!clicked)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Keeps a single highlighted row: the previous row's marker is hidden before the new one is
    /// shown.
    /// </summary>
    public void SelectSpell(DispelTemplate template)
    {
        if (lastSpell != null)
        {
            lastSpell.selected.enabled = false;
        }
        lastSpell = template;
        lastSpell.selected.enabled = true;
    }
}
