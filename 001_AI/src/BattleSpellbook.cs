/*
 * Renders the battle spellbook as pages of eight cast items built from the current lord's
 * tacticalSpellbook, filtered by spell circle or tier and sorted by name or cost, and turns a
 * selected item into BattleGlobal.currentSpell. PrepareSpellcasting is the central redraw: it
 * stores its arguments on the current faction so the book can reopen in the same state, then
 * chooses and sorts the spells, sets the page buttons, fills the slots from the start index and
 * refreshes the circle tabs. Page turns call it again with the page number times eight as the
 * start. PrepareInfusion and InfuseSpell set the overload step on the spellbook's own entry, and
 * SetCast then clones that entry, copies the step and closes the window. ShowCastSpellInfo shows a
 * copy of an item on the opposite page, and CloseSpellInfo removes it.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using OrbCreationExt;

public class BattleSpellbook : GenericGUIWindow
{
    /// <summary>
    /// Page size is eight: PrepareSpellcasting fills at most eight of these slots and deactivates
    /// the rest.
    /// </summary>
    public CastItemBattle[] castItems;
    /// <summary>
    /// Indexed by a SpellCircle value cast to int; RefreshTabs expects at least 13 entries.
    /// </summary>
    public GameObject[] castTabs;

    /// <summary>
    /// Zero-based page index; PrepareSpellcasting resets it to 0 only when called with start 0.
    /// </summary>
    public int currentCastingPage;
    public int maxCastingPages;

    public SpellCircle chosenSpellcastingCircle;
    public bool showAllCasting;

    /// <summary>
    /// Item whose infusion step InfuseSpell edits; set by PrepareInfusion.
    /// </summary>
    public CastItemBattle currentlyInfusedSpell;

    /// <summary>
    /// Side currently showing a spell's info copy, or null; page turns close it first.
    /// </summary>
    public SpellbookSide currentSpellbookSide;

    public WorldSorcererLord lord;

    public int availablePages;
    public SpellbookSortEnum currentSort;

    public Color defaultTextColor;
    public Color redTextColor;

    /// <summary>
    /// Tier used when sorting by tier; PrepareSpellcasting then shows only spells of this tier.
    /// </summary>
    public int currentSortingTier;

    public GameObject previousSpellbookPage, nextSpellbookPage;

    public SpellbookSide left, right;

    public MagicCastingTabButton allTab;

    /// <summary>
    /// Item chosen by SetCast; it is kept on the instance between calls.
    /// </summary>
    private CastItemBattle picked;

    /// <summary>
    /// Outside custom battles, this takes the lord of whichever faction the player controls,
    /// checking the attacker first, and counts whole pages by integer division, e.g. 12 spells give
    /// 1. Unity runs OnEnable after Awake, so on first activation OnEnable's rounded-up count
    /// replaces this one.
    /// </summary>
    void Awake()
    {
        if (!BattleGlobal.isCustomBattle)
        {
            if (BattleTurnControl.attackerFaction.isControledByPlayer)
            {
                this.lord = BattleTurnControl.attackerFaction as WorldSorcererLord;
            }
            else if (BattleTurnControl.defenderFaction.isControledByPlayer)
            {
                this.lord = BattleTurnControl.defenderFaction as WorldSorcererLord;
            }
            else
            {
                Debug.LogError("human player not found");
            }
            this.availablePages = this.lord.tacticalSpellbook.Count / 8;
        }
    }

    /// <summary>
    /// Each time the window is shown, the lord becomes the current faction's and the page count
    /// rounds up: 12 spells give 12/8 = 1.5, so 2 pages.
    /// </summary>
    void OnEnable()
    {
        this.lord = BattleTurnControl.currentFaction as WorldSorcererLord;
        this.availablePages = Mathf.CeilToInt(this.lord.tacticalSpellbook.Count / 8f);
    }

    /// <summary>
    /// Fills slots in spellbook order until the slots run out; when getAll is false, spells outside
    /// the circle are skipped. The slot is activated before that check, so a skipped spell leaves
    /// slot i active for the next matching spell to fill.
    /// </summary>
    public void CastingTab(SpellCircle circle, bool getAll)
    {
        int i = 0;
        foreach (var v in this.lord.tacticalSpellbook)
        {
            if (i >= this.castItems.Length) break;
            bool found = false;
            NGUITools.SetActive(this.castItems[i].gameObject, true);
            if (!getAll)
            {

                foreach (SpellCircle castingCircle in v.Value.spellCircles)
                {
                    if (castingCircle == circle)
                    {
                        found = true;
                    }
                }
                if (!found) continue;
            }

            IconsManager.SetIcon(v.Value, castItems[i].icon);
            this.castItems[i].name.key = v.Value.spellName;
            this.castItems[i].name.Localize();
            if (getAll)
            {
                availablePages = Mathf.CeilToInt(lord.tacticalSpellbook.Count / 8f);
            }
            else
            {
                availablePages = Mathf.CeilToInt((from a in lord.tacticalSpellbook where a.Value.spellCircles.Contains(circle) select a).Count() / 8f);
            }
            i++;
        }
    }

    /// <summary>
    /// start is the index, in the filtered and sorted list, of the first spell to show, normally
    /// the page number times eight. The four arguments are stored on the current faction first, and
    /// OpenSpellbook and RefreshTabs read them back.
    /// </summary>
    public virtual void PrepareSpellcasting(int start = 0, bool showAll = true, SpellCircle choice = SpellCircle.ALL, SpellbookSortEnum sorting = SpellbookSortEnum.normal)
    {
        (BattleTurnControl.currentFaction as WorldSorcererLord).tacticalStart = start;
        (BattleTurnControl.currentFaction as WorldSorcererLord).tacticalShowAll = showAll;
        (BattleTurnControl.currentFaction as WorldSorcererLord).tacticalCircle = choice;
        (BattleTurnControl.currentFaction as WorldSorcererLord).tacticalSorting = sorting;

        // Any spell previously chosen for casting is dropped whenever the book is redrawn.
        BattleGlobal.currentSpell = null;
        if (start == 0)
        {
            this.currentCastingPage = 0;
        }
        List<TacticalSpell> spellsToRender = new List<TacticalSpell>();
        // The page count follows the filtered list: 17 matching spells give ceil(17/8) = 3 pages.
        if (sorting == SpellbookSortEnum.tier)
        {
            spellsToRender = this.lord.tacticalSpellbook.Values.Where(a => a.tier == this.currentSortingTier).ToList();
            this.availablePages = Mathf.CeilToInt(spellsToRender.Count / 8f);
        }
        else if (showAll || choice == SpellCircle.ALL)
        {
            spellsToRender = this.lord.tacticalSpellbook.Values.ToList();
            this.availablePages = Mathf.CeilToInt(this.lord.tacticalSpellbook.Count / 8f);
        }
        else
        {
            spellsToRender = lord.tacticalSpellbook.Values.Where(a => a.spellCircles.Contains(choice)).ToList();
            this.availablePages = Mathf.CeilToInt(spellsToRender.Count / 8f);
        }


        CloseSpellInfo(this.left);
        CloseSpellInfo(this.right);
        // With the ALL circle, showAll is forced to true.
        if (choice == SpellCircle.ALL) showAll = true;
        this.showAllCasting = showAll;
        this.chosenSpellcastingCircle = choice;

        // Registered only once, so repeated redraws add no duplicates; CloseCastingPanel and
        // CloseWindow remove it.
        if (!BattleGlobal.battleGUI.activeGUIWindow.Contains(BattleGlobal.battleGUI.combatSpellbook.gameObject.GetComponent<GenericGUIWindow>()))
        {
            BattleGlobal.battleGUI.activeGUIWindow.Add(BattleGlobal.battleGUI.combatSpellbook.gameObject.GetComponent<GenericGUIWindow>());
        }

        List<SpellCircle> circle_List = new List<SpellCircle>();
        int c = 0;
        int s = 0;
        this.currentSort = sorting;
        switch (sorting)
        {
            case SpellbookSortEnum.normal:
                break;
            case SpellbookSortEnum.alphabetical:
                // Orders by the spellName key, not by the localized text shown in the slot.
                spellsToRender = spellsToRender.OrderBy(a => a.spellName).ToList();
                break;
            case SpellbookSortEnum.cost:
                spellsToRender = spellsToRender.OrderBy(a => a.ModifiedCastingCost).ToList();
                break;
            case SpellbookSortEnum.tier:
                spellsToRender = spellsToRender.Where(a => a.tier == this.currentSortingTier).ToList();
                break;
        }
        // With one page or none, both page buttons hide. On the last page only previous shows, on
        // page 0 only next shows, and otherwise both show. For example, page 2 of 3 shows only
        // previous.
        if (this.availablePages <= 1)
        {
            this.previousSpellbookPage.SetActive(false);
            this.nextSpellbookPage.SetActive(false);
        }
        else if (this.currentCastingPage == this.availablePages - 1)
        {
            this.previousSpellbookPage.SetActive(true);
            this.nextSpellbookPage.SetActive(false);
        }
        else if (this.currentCastingPage == 0)
        {
            this.previousSpellbookPage.SetActive(false);
            this.nextSpellbookPage.SetActive(true);
        }
        else
        {
            this.previousSpellbookPage.SetActive(true);
            this.nextSpellbookPage.SetActive(true);
        }
        foreach (TacticalSpell t in spellsToRender)
        {
            // The first start spells are skipped; s counts every spell passed, so with start 16
            // the seventeenth spell is the first one drawn.
            if (s < start)
            {
                s++;
            }
            else
            {
                bool found = false;
                foreach (SpellCircle castingCircle in t.spellCircles)
                {
                    if (!showAll && castingCircle == choice) found = true;
                    if (!circle_List.Contains(castingCircle)) circle_List.Add(castingCircle);
                }

                // terminate loop if we reached max cast items.
                if (c > 7)
                {
                    break;
                }
                else
                {
                    if (found || showAll)
                    {
                        NGUITools.SetActive(castItems[c].gameObject, true);
                        this.castItems[c].Activate();
                        this.castItems[c].isStored = false; // fix for bugged spells.
                        castItems[c].spell = t;
                        // Stores the computed cost on the spell. Resetting overloadCount to 0
                        // clears any infusion on the spellbook's own entry each time the page is
                        // drawn, because the slot holds that entry itself.
                        castItems[c].spell.modifiedCastingCost = t.ModifiedCastingCost;
                        castItems[c].progressBar.SetActive(false);                        
                        castItems[c].spell.overloadCount = 0;
                        this.castItems[c].description.gameObject.SetActive(true);
                        this.castItems[c].description.text = Localization.Localize("spell" + t.spellName + "desc");
                        this.castItems[c].cost.text = t.ModifiedCastingCost.ToString();
                        IconsManager.SetIcon(t, this.castItems[c].icon);
                        castItems[c].name.key = t.spellName;
                        castItems[c].name.Localize();
                        castItems[c].tier.text = GetRomanTier(t.tier);
                        // Circle icons use sprite names built from "small_" plus the lowercased
                        // circle enum name.
                        this.castItems[c].firstCircle.spriteName = "small_" + t.spellCircles[0].ToString().ToLower();
                        // The cost shows in red when the modified casting cost is above the
                        // faction's current battlemap mana.
                        if ((this.castItems[c].spell as TacticalSpell).ModifiedCastingCost > (BattleTurnControl.currentFaction as WorldSorcererLord).battlemapMana)
                        {
                            this.castItems[c].cost.color = this.redTextColor;
                        }
                        else
                        {                            
                            this.castItems[c].cost.color = this.defaultTextColor;
                        }

                        if (t.spellCircles.Length > 1)
                        {
                            this.castItems[c].secondCircle.spriteName = "small_" + t.spellCircles[1].ToString().ToLower();
                        }

                        castItems[c].cost.text = t.ModifiedCastingCost.ToString();

                        c++;
                    }
                }
                s++;
            }
        }
        // Slots left after the last drawn spell are deactivated; e.g. 3 spells on the last page
        // leave slots 3 to 7 off.
        for (int i = c; i < castItems.Length; i++)
        {
            this.castItems[i].Deactivate();
        }

        RefreshTabs();
    }

    /// <summary>
    /// Hides the window, clears the selection, hands the mouse back to the battlefield and
    /// unregisters from activeGUIWindow; CloseWindow does the same steps in another order.
    /// </summary>
    public void CloseCastingPanel()
    {
        NGUITools.SetActive(this.gameObject, false);
        DeselectSpell();
        BattleGlobal.mouseInput.enabled = true;
        BattleGlobal.battleGUI.activeGUIWindow.Remove(this);
    }

    /// <summary>
    /// Only selected items get their description, info button and costs restored and their mini
    /// panels and progress bar hidden. Costs is hidden and then shown, so it ends visible. Every
    /// item ends unselected.
    /// </summary>
    public void DeselectSpell()
    {
        foreach (CastItem c in this.castItems)
        {
            if (c.selected)
            {
                c.description.enabled = true;
                c.costs.SetActive(false);
                c.castingMiniPanel.normal.SetActive(false);
                c.castingMiniPanel.infuse.SetActive(false);
                c.infoButton.SetActive(true);
                c.costs.SetActive(true);
                c.progressBar.SetActive(false);
            }

            c.selected = false;
        }
    }

    /// <summary>
    /// Takes the selected item. If it costs more than the faction's battlemap mana, the panel is
    /// closed and nothing is cast. Otherwise the cast spell is a clone of the spellbook entry
    /// looked up by id, carrying the item's infusion step, and spellReadyToCast is raised.
    /// </summary>
    public virtual void SetCast()
    {
        foreach (CastItemBattle c in this.castItems)
        {
            if (c.selected)
            {
                this.picked = c;
                if ((picked.spell as TacticalSpell).ModifiedCastingCost > (BattleTurnControl.currentFaction as WorldSorcererLord).battlemapMana)
                {
                    BattleGlobal.battleGUI.combatSpellbook.CloseCastingPanel();
                    return;
                }
                c.selected = false;
            }
        }
        if (this.picked != null)
        {
            picked.infoButton.SetActive(true);
            this.picked.selected = true;
            this.picked.description.enabled = false;
            this.picked.costs.SetActive(false);
            BattleGlobal.currentSpell = this.lord.tacticalSpellbook[this.picked.spell.id].Clone();
            BattleGlobal.currentSpell.overloadCount = this.picked.spell.overloadCount;

            BattleGlobal.spellReadyToCast = true;
            BattleGlobal.mouseInput.enabled = true;
            // CloseCastingPanel runs DeselectSpell, which restores this item's description and
            // costs and clears its selection again.
            BattleGlobal.battleGUI.combatSpellbook.CloseCastingPanel();
            // Spells flagged isCE start their Cast coroutine at once on WorldCombatManager.Me,
            // with tile [7, 7] as the target.
            if (this.lord.tacticalSpellbook[this.picked.spell.id].isCE)
            {
                WorldCombatManager.Me.StartCoroutine(BattleGlobal.currentSpell.Cast(BattleGlobal.tiles[7, 7], null, false));
            }
        }
    }
    
    /// <summary>
    /// Does nothing when the whole book holds eight spells or fewer, or when currentCastingPage
    /// equals availablePages. Otherwise it closes any info view, deselects and redraws from the
    /// next page; moving to page 2 redraws from index 16.
    /// </summary>
    public virtual void NextCastingPage()
    {
        if (this.lord.tacticalSpellbook.Count <= 8)
        {
            return;
        }
        if(currentCastingPage == availablePages)
        {
            return;
        }
        CloseSpellInfo(this.currentSpellbookSide);
        this.currentCastingPage++;
        this.DeselectSpell();
        this.PrepareSpellcasting(this.currentCastingPage*8, this.showAllCasting, this.chosenSpellcastingCircle, this.currentSort);
    }

    /// <summary>
    /// Works only from page 1 or later, and redraws with the same filter and sort from the previous
    /// page's start index.
    /// </summary>
    public virtual void PreviousCastingPage()
    {
        if(this.currentCastingPage > 0)
        {
            CloseSpellInfo(this.currentSpellbookSide);

            this.currentCastingPage--;
            this.DeselectSpell();
            this.PrepareSpellcasting(this.currentCastingPage * 8, this.showAllCasting, this.chosenSpellcastingCircle, this.currentSort);
        }
    }

    public SpellbookSide lastSide;
    public GeneralSpell lastSpell;

    /// <summary>
    /// Clicking the same spell on the same side a second time closes the info view instead.
    /// Otherwise earlier copies on both sides are destroyed and the opposite side's items are
    /// hidden. A copy of the first item holding this spell is then placed at that side's first item
    /// position, with its description shown. First throws if no item on this side holds the spell.
    /// </summary>
    public virtual void ShowCastSpellInfo(SpellbookSide side, TacticalSpell spell, bool isAbility = false)
    {
        if (this.lastSpell != null && this.lastSpell != null && this.lastSide == side && this.lastSpell == spell)
        {
            CloseSpellInfo(side.other);
            this.lastSpell = null;
            this.lastSide = null;
            return;
        }
        this.lastSide = side;
        this.lastSpell = spell;

        if (side.other.temporaryIcon != null)
        {
            Destroy(side.other.temporaryIcon.gameObject);
        }
        if (side.temporaryIcon != null)
        {
            Destroy(side.temporaryIcon.gameObject);
        }
        foreach (SpellbookContent item in side.other.items)
        {
            item.gameObject.SetActive(false);
        }

        CastItem sourceItem = side.items.Cast<CastItem>().Where(a => a.spell == spell).First();
        CastItem info = GameObject.Instantiate(sourceItem.gameObject).GetComponent<CastItem>();
        info.transform.parent = side.other.transform;
        info.transform.localScale = Vector3.one;
        info.gameObject.transform.localPosition = side.other.items[0].transform.localPosition;
        info.infoButton.SetActive(false);
        info.description.enabled = true;
        side.other.temporaryIcon = info.gameObject;
        side.other.closeInfoButton.SetActive(true);

        side.other.description.gameObject.SetActive(true);
        spell.GetSpellDescription(side.other.description, false, isAbility);

        // Page turns close the info view through this side.
        this.currentSpellbookSide = side.other;
    }

    /// <summary>
    /// The remembered side and spell are cleared even when side is null. The method destroys the
    /// side's copy, shows its items again and hides its description and close button.
    /// </summary>
    public virtual void CloseSpellInfo(SpellbookSide side)
    {
        this.lastSide = null;
        this.lastSpell = null;
        if (side == null)
        {
            return;
        }
        Destroy(side.temporaryIcon);

        foreach (SpellbookContent item in side.items)
        {
            item.gameObject.SetActive(true);
        }
        side.description.gameObject.SetActive(false);
        side.closeInfoButton.gameObject.SetActive(false);
        this.currentSpellbookSide = null;
    }

    /// <summary>
    /// Marks the item selected and hides its info button, description and costs. Spells with
    /// increaseManaCost above 0 get the infusion mini panel; the others get the normal one.
    /// </summary>
    public void PrepareInfusion(CastItemBattle picked) 
    {
        this.currentlyInfusedSpell = picked;
        picked.infoButton.SetActive(false);
        picked.selected = true;
        picked.description.enabled = false;
        picked.costs.SetActive(false);
        if (picked.spell.increaseManaCost > 0)
        {
            picked.castingMiniPanel.infuse.SetActive(true);
            picked.castingMiniPanel.normal.SetActive(false);
        }
        else
        {
            picked.castingMiniPanel.normal.SetActive(true);
            picked.castingMiniPanel.infuse.SetActive(false);
        }
    }

    public void BeginSpellcasting()
    {
    }

    /// <summary>
    /// Writes the step to the spellbook entry's overloadCount, which SetCast later copies to the
    /// cast clone. It shows the step as step/10 next to the modified cost, in red when that cost is
    /// above the current battlemap mana.
    /// </summary>
    public void InfuseSpell(int step)
    {
        if (this.currentlyInfusedSpell == null || this.currentlyInfusedSpell.spell == null)
        {
            return;
        }

        this.currentlyInfusedSpell.spell.overloadCount = step;
        this.currentlyInfusedSpell.infusionCount.text = string.Format(Localization.Localize("worldCasting_infusion"), step + "/10");
        this.currentlyInfusedSpell.infusedCosts.text = (this.currentlyInfusedSpell.spell as TacticalSpell).ModifiedCastingCost.ToString();
        if ((this.currentlyInfusedSpell.spell as TacticalSpell).ModifiedCastingCost > (BattleTurnControl.currentFaction as WorldSorcererLord).battlemapMana)
        {            
            this.currentlyInfusedSpell.infusedCosts.color = redTextColor;
        }
        else
        {            
            this.currentlyInfusedSpell.infusedCosts.color = defaultTextColor;
        }
    }

    /// <summary>
    /// Tabs reflect every circle in the whole spellbook, not only the current page. Each circle's
    /// enum value indexes a 13-flag array, so circle values must be below 13. When show-all is off,
    /// the tab matching the stored circle glows and the All tab does not; when it is on, only All
    /// glows.
    /// </summary>
    public virtual void RefreshTabs()
    {
	    List<SpellCircle> circleList = new List<SpellCircle>();
	    foreach (TacticalSpell t in this.lord.tacticalSpellbook.Values)
	    {
		    foreach (SpellCircle castingCircle in t.spellCircles)
		    {
			    if (!circleList.Contains(castingCircle))
			    {
				    circleList.Add(castingCircle);
			    }
		    }
	    }
	    bool[] array = new bool[13];
	    foreach (SpellCircle castingCircle2 in circleList)
	    {
		    array[(int)castingCircle2] = true;
	    }
	    for (int i = 0; i < 13; i++)
	    {
		    this.castTabs[i].SetActive(array[i]);
		    if (!(BattleTurnControl.currentFaction as WorldSorcererLord).tacticalShowAll)
		    {
			    this.castTabs[i].GetComponent<MagicCastingTabButton>().glowSprite.enabled = ((BattleTurnControl.currentFaction as WorldSorcererLord).tacticalCircle == (SpellCircle)i);
			    this.allTab.glowSprite.enabled = false;
		    }
		    else
		    {
			    this.allTab.glowSprite.enabled = true;
			    this.castTabs[i].GetComponent<MagicCastingTabButton>().glowSprite.enabled = false;
		    }
	    }
    }

    /// <summary>
    /// Tiers 1 to 9 become Roman numerals; any other value shows a dash.
    /// </summary>
    public string GetRomanTier(int number)
    {
        switch(number)
        {
            case 1: return "I";
            case 2: return "II";
            case 3: return "III";
            case 4: return "IV";
            case 5: return "V";
            case 6: return "VI";
            case 7: return "VII";
            case 8: return "VIII";
            case 9: return "IX";
            default: return "-";
        }
    }

    /// <summary>
    /// Same steps as CloseCastingPanel, with the window deactivated last.
    /// </summary>
    public override void CloseWindow()
    {
        BattleGlobal.battleGUI.activeGUIWindow.Remove(this);
        DeselectSpell();
        BattleGlobal.mouseInput.enabled = true;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns val into a whole step by truncating val times ten, e.g. 0.35 gives 3 and 1.0 gives 10.
    /// </summary>
    private void OnInfusionChange(float val)
    {
        InfuseSpell((int)(val * 10));
    }
}
