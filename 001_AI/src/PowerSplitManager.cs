/*
 * Runs the magic window for the current player's sorcerer lord. It splits the lord's total power
 * among mana, research and spellcraft using three sliders, each with a lock gem. It shows progress
 * and turn estimates for the current research, the current spell cast and the front of the
 * item-crafting queue. It also fills paged spellbook panels for research, world casting, combat
 * casting and stored spells. Most lasting state lives on the lord: power designations, percents,
 * locks, the current spells, and each mode's start, circle and sort. This component holds only
 * widget references, the casting page, the info-view toggle memory and the slot chosen for
 * infusion. Refresh and RefreshBalls rebuild the labels from the lord; each spellbook view reuses
 * the same eight CastItem or ResearchItem slots and hides the rest.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerSplitManager : GenericGUIWindow
{
    /// <summary>
    /// Sort mode used by the last spellbook fill; the page buttons pass it back in so paging keeps
    /// the same order.
    /// </summary>
    public SpellbookSortEnum currentSort = SpellbookSortEnum.normal;

    public WorldSorcererLord lord;
    public MagicGUIEnchantmentPanel enchantmentManager;
    //Main powersplit gui
    public UISlider manaBall;
    public UISlider researchBall;
    public UISlider spellCraftBall;
    public UILabel manaBallLabell;
    public UILabel researchBallLabel;
    public UILabel spellcraftBallLabel;
    public UILabel powerLabel;
    public UILabel spellcraftTotalLabel;
    //Turn counters
    public UILabel spellResearchTurnCounter;
    public UILabel spellCastingTurnCounter;
    public UILabel itemCraftingTurnCounter;
    public UILabel spellCastingName;
    public UILabel spellResearchName;
    public UILabel itemCraftingName;
    public UILabel summoningCircle;
    //current progress  icons
    public UISprite craftingIcon;
    public UISprite researchIcon;
    public UISprite castingIcon;
    //progress bars of current casts
    public UISprite castingProgess;
    public UISprite craftingProgress;
    public UISprite researchProgress;
    public UISprite spellcraftProgress;

    public UITexture manaGem;
    public UITexture researchGem;
    public UITexture spellcraftGem;
    public UITexture blackout;

    /// <summary>
    /// Local mirrors of the lord's lock flags. The Lock methods write both copies; Refresh and
    /// OnEnable copy the lord's values back here.
    /// </summary>
    bool manaLock;
    bool researchLock;
    bool spellCraftLock;

    //Manually set storage for alchemy

    public AlchemyPanel alchemyPanel;

    //Manually set wizardry tab button
    public UnitPanelTabButton wizardryButton;

    //Research panel specific items
    public ResearchItem[] researchItems;

    //Casting panel specific items
    public CastItem[] castItems;
    public GameObject[] castTabs;
    public GameObject worldIcon;
    public GameObject battleIcon;
    /// <summary>
    /// Zero-based index of the shown spellbook page; the first spell shown on it is at offset
    /// currentCastingPage * 8.
    /// </summary>
    public int currentCastingPage;
    public int maxCastingPages;
    public SpellCircle chosenSpellcastingCircle;
    public bool showAllCasting;
    public Vector3 researchAnchorCostOffsetDefault;
    public Vector3 researchAnchorCostOffsetExpanded;
    public Vector3 costLabelCenterDefault;
    public Vector3 costLabelCenterExpanded;
    /// <summary>
    /// Slot last passed to PrepareInfusion; InfuseSpell writes the infusion step onto this slot's
    /// spell and does nothing while it or its spell is null.
    /// </summary>
    public CastItem currentlyInfusedSpell;
    public GameObject storedTab;
    public GameObject storedSpellReminder;
    public SpellbookSide currentSpellbookSide;
    /// <summary>
    /// Page count for the current filter, rounded up to whole pages of eight by the Prepare
    /// methods; Refresh stores a truncated count instead.
    /// </summary>
    public int availablePages;
    /// <summary>
    /// Tier matched by the tier sort; OnEnable resets it to 1.
    /// </summary>
    public int currentSortingTier;
    /// <summary>
    /// When true, PrepareSpellcasting hands off to the combat (tactical) spellbook instead of the
    /// world (strategic) one.
    /// </summary>
    public bool showCombat;
    public UILabel sortTierLabel;
    public GameObject previousSpellbookPage;
    public GameObject nextSpellbookPage;
    public UISprite worldTab;
    public UISprite combatTab;
    public MagicCastingTabButton allTab;
    /// <summary>
    /// Keeps its value between SetCast calls, because SetCast only assigns it when a slot is
    /// selected.
    /// </summary>
    private CastItem picked;
    /// <summary>
    /// lastSide and lastSpell remember the most recent info request, so a second click on the same
    /// spell and side closes the info view instead of rebuilding it; CloseSpellInfo clears both.
    /// </summary>
    public SpellbookSide lastSide;
    public GeneralSpell lastSpell;
    private void Awake()
    {
    }

    public void GetLord()
    {
        // Reads the player faction rather than the faction whose turn it is; several later methods
        // reassign lord from WorldTurnManager.currentFaction instead.
        lord = WorldGlobal.currentPlayerFaction;
    }

    public void Init(WorldSorcererLord lord)
    {
        // The starting split is 40% mana, 30% research and 30% spellcraft. Each setter calls
        // RefreshBalls, so lord must be assigned before them. The locks start open.
        this.lord = lord;
        SetMana(0.4f);
        SetResearch(0.3f);
        SetSpellcraft(0.3f);
        manaLock = false;
        researchLock = false;
        spellCraftLock = false;
        // The item-creation and spell expenditures are percentages; Refresh divides
        // ManaCreatingExpenditure by 100 when it estimates crafting turns.
        lord.ManaCreatingExpenditure = 40f;
        lord.ManaSpellExpenditure = 60.000004f;
        RefreshBalls();
    }

    public void RefreshAfterLoad()
    {
        // Passes the lord's stored designations back through the setters, which multiply their
        // argument by 100, write both the designation and the percent, and redraw the sliders.
        lord = WorldGlobal.currentPlayerFaction;
        SetMana(lord.PowerManaDesignation);
        SetResearch(lord.PowerResearchDesignation);
        SetSpellcraft(lord.PowerSpellcraftDesignation);
    }

    public void Refresh()
    {
        if (lord == null)
            GetLord();
        // Integer division truncates, so 17 spells give 2 here; PrepareSpellcasting later replaces
        // this with the rounded-up page count (3 for 17).
        availablePages = lord.strategicSpellbook.Count / 8;
        if (lord.summmoningCircle != null)
            summoningCircle.text = lord.summmoningCircle.name;
        else
            summoningCircle.text = "-";
        spellcraftTotalLabel.text = lord.spellcraft.ToString();
        // Fill amount is the spellcraft spent so far divided by its total, as a 0–1 fraction.
        spellcraftProgress.fillAmount = (float)lord.spellcraftCurrentExpenditure / (float)lord.spellcraftTotalExpenditure;
        if (lord.itemsCraftingQueue.Count > 0)
        {
            // Only the first queued item is shown; its spawn id picks the sprite named "item_"
            // plus that id.
            craftingIcon.spriteName = "item_" + lord.itemsCraftingQueue.First().spawnId;
            // Turns left = ceil((cost − spent) / (ManaCreatingExpenditure / 100 × TotalPower)).
            // Example: cost 100, spent 40, expenditure 40, power 30 gives 60 / 12 = 5.
            // RefreshBalls, called at the end of Refresh, writes this label again using a
            // spellcraft-based estimate.
            itemCraftingTurnCounter.text = Mathf.CeilToInt(((float)lord.itemsCraftingQueue.First().cost - (float)lord.itemsCraftingQueue.First().currentExpenditure) / ((float)(lord.ManaCreatingExpenditure / 100) * (float)lord.TotalPower)).ToString();
            craftingProgress.fillAmount = (float)lord.itemsCraftingQueue.First().currentExpenditure / (float)lord.itemsCraftingQueue.First().cost;
            itemCraftingName.text = lord.itemsCraftingQueue.First().type.ToString();
        }
        else
        {
            craftingProgress.fillAmount = 0;
            itemCraftingTurnCounter.text = "-";
            itemCraftingName.text = "-";
        }
        //Current research spell
        if (lord.currentlyResearchedSpell != null)
        {
            researchIcon.enabled = true;
            IconsManager.SetIcon(lord.currentlyResearchedSpell, researchIcon);
            // Progress is read from the spellsToResearch entry with the current spell's id, so
            // that id must be a key in the dictionary.
            researchProgress.fillAmount = (float)lord.spellsToResearch[lord.currentlyResearchedSpell.id].currentResearchCost / (float)lord.spellsToResearch[lord.currentlyResearchedSpell.id].ManaResearchCost;
            spellResearchName.text = Localization.Localize(lord.spellsToResearch[lord.currentlyResearchedSpell.id].spellName);
        }
        else
        {
            researchIcon.enabled = false;
            researchIcon.spriteName = "default";
            researchProgress.fillAmount = 0;
            // The research name is not reset here; RefreshBalls sets it to "-" later in the same
            // Refresh.
            spellResearchTurnCounter.text = "-";
        }
        //Spell cast
        if (lord.currentlyCastSpell != null)
        {
            castingIcon.enabled = true;
            IconsManager.SetIcon(lord.currentlyCastSpell, castingIcon);
            castingProgess.fillAmount = (float)lord.currentlyCastSpell.currentCastCost / (float)lord.currentlyCastSpell.ModifiedCastingCost;
            spellCastingName.text = Localization.Localize(lord.currentlyCastSpell.spellName);
            // Casting turns = ceil((ModifiedCastingCost − currentCastCost) / spellcraft). Example:
            // 120 cost, 30 spent, spellcraft 20 gives 90 / 20 = 4.5, shown as 5.
            spellCastingTurnCounter.text = (Mathf.CeilToInt(((float)lord.currentlyCastSpell.ModifiedCastingCost - (float)lord.currentlyCastSpell.currentCastCost) / (float)lord.spellcraft)).ToString();
        }
        else
        {
            castingIcon.enabled = false;
            castingProgess.fillAmount = 0;
            spellCastingTurnCounter.text = "-";
            spellCastingName.text = "-";
        }
        spellcraftTotalLabel.text = lord.spellcraft.ToString();
        if (lord.currentlyCastSpell != null)
        {
            IconsManager.SetIcon(lord.currentlyCastSpell, castingIcon);
        }
        // A gem is hidden while its share is locked and shown while the share can move.
        if (manaLock)
            manaGem.gameObject.SetActive(false);
        else
            manaGem.gameObject.SetActive(true);
        if (researchLock)
            researchGem.gameObject.SetActive(false);
        else
            researchGem.gameObject.SetActive(true);
        if (spellCraftLock)
            spellcraftGem.gameObject.SetActive(false);
        else
            spellcraftGem.gameObject.SetActive(true);
        if (lord.itemsCraftingQueue.Count == 0)
            craftingProgress.fillAmount = 0;
        powerLabel.text = lord.TotalPower.ToString();
        RefreshBalls();
        // The local lock flags are copied from the lord only here at the end, so the gem
        // visibility set above used the values held before this copy.
        manaLock = lord.manaLock;
        researchLock = lord.researchLock;
        spellCraftLock = lord.spellcraftLock;
    }

    public void OnEnable()
    {
        // lord is fetched first because the wizardry tab click and Refresh both read it.
        // Registering in activeGUIWindow puts this window in the GUI's list of active windows, and
        // CloseWindow is overridden below.
        GetLord();
        showCombat = false;
        WorldGlobal.gui.activeGUIWindow.Add(this);
        // Each opening starts the tier sort back at tier 1 and on the world spellbook.
        currentSortingTier = 1;
        wizardryButton.OnClick();
        Refresh();
        manaLock = lord.manaLock;
        researchLock = lord.researchLock;
        spellCraftLock = lord.spellcraftLock;

        Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Magic_Panel, UIAnchor.Side.TopRight);
        Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Wizardry_Tab, UIAnchor.Side.TopRight);
    }

    public void LockMana()
    {
        // Toggles the flag and writes it to the lord as well, so the lock is kept when OnEnable or
        // Refresh later copy the lord's flags back.
        manaLock = !manaLock;
        lord.manaLock = manaLock;
        manaGem.gameObject.SetActive(!manaLock);
    }

    public void LockResearch()
    {
        researchLock = !researchLock;
        lord.researchLock = researchLock;
        researchGem.gameObject.SetActive(!researchLock);
    }

    public void LockSpellcraft()
    {
        spellCraftLock = !spellCraftLock;
        lord.spellcraftLock = spellCraftLock;
        spellcraftGem.gameObject.SetActive(!spellCraftLock);
    }

    void SetMana(float val)
    {
        // The designation is stored as a percentage and the percent as a fraction: val 0.4 gives
        // 40 and 0.4.
        lord.PowerManaDesignation = (val * 100f) ;
        lord.manaPercent = val;
        RefreshBalls();
    }

    void SetResearch(float val)
    {
        lord.PowerResearchDesignation = (val * 100f) ;
        lord.researchPercent = val;
        RefreshBalls();
    }

    void SetSpellcraft(float val)
    {
        lord.PowerSpellcraftDesignation = (val * 100f);
        lord.spellcraftPercent = val;
        RefreshBalls();
    }

    public void RefreshBalls()
    {
        if (lord == null)
            GetLord();
        // The lord rebalances its designations before the sliders read them, so the sliders show
        // the adjusted split rather than the raw values just set.
        lord.ReadjustPowerDesignations();

        // One step per power point plus one for zero: with TotalPowerNoManaShort 10, each slider
        // snaps to 11 positions, 0 through 10.
        spellCraftBall.numberOfSteps = lord.TotalPowerNoManaShort + 1;
        researchBall.numberOfSteps = lord.TotalPowerNoManaShort + 1;
        manaBall.numberOfSteps = lord.TotalPowerNoManaShort + 1;

        // Designations are 0–100, while NGUI slider values are 0–1, hence the division by 100.
        spellCraftBall.sliderValue = lord.PowerSpellcraftDesignation / 100f;
        researchBall.sliderValue = lord.PowerResearchDesignation / 100f;
        manaBall.sliderValue = lord.PowerManaDesignation / 100f;
        manaBallLabell.text = lord.PowerOnMana.ToString();
        researchBallLabel.text = lord.PowerOnResearch.ToString();
        // Research from other sources is shown as a suffix: +3 gives "12(+3)". A negative value
        // gives "12(-2)" because the number already carries its minus sign, and zero adds nothing.
        int researchVariance = lord.ResearchFromOtherSources;
        if (researchVariance > 0)
            researchBallLabel.text += "(+" + researchVariance + ")";
        else if (researchVariance < 0)
            researchBallLabel.text += "(" + researchVariance + ")";

        // NGUITools.AddWidgetCollider fits a box collider to the label's widget, so the label can
        // take pointer events after its text length changes.
        NGUITools.AddWidgetCollider(researchBallLabel.gameObject);
        spellcraftBallLabel.text = lord.PowerOnSpellcraft.ToString();
        if (lord.SpellcraftFromOtherSources != 0)
        {
            if (lord.SpellcraftFromOtherSources > 0)
                spellcraftBallLabel.text += "(+" + lord.SpellcraftFromOtherSources + ")";
            else if (lord.SpellcraftFromOtherSources < 0)
                spellcraftBallLabel.text += "(" + lord.SpellcraftFromOtherSources + ")";
        }
        NGUITools.AddWidgetCollider(spellcraftBallLabel.gameObject);
        //Current research spell
        if (lord.currentlyResearchedSpell != null)
        {
            // Research turns = ceil((ManaResearchCost − currentResearchCost) / TotalResearch). The
            // guard shows "-" when TotalResearch is zero or less, so there is no division by zero.
            // Example: 200 cost, 50 done, 40 per turn gives 150 / 40 = 3.75, shown as 4.
            if (lord.TotalResearch > 0)
            {
                spellResearchTurnCounter.text = (Mathf.CeilToInt((float)(lord.spellsToResearch[lord.currentlyResearchedSpell.id].ManaResearchCost - lord.spellsToResearch[lord.currentlyResearchedSpell.id].currentResearchCost) / (float)lord.TotalResearch)).ToString();
            }
            else
            {
                spellResearchTurnCounter.text = "-";
            }
            spellResearchName.text = Localization.Localize(lord.spellsToResearch[lord.currentlyResearchedSpell.id].spellName);
        }
        else
        {
            spellResearchTurnCounter.text = "-";
            spellResearchName.text = "-";
        }
        //Spell cast
        if (lord.currentlyCastSpell != null)
        {
            // The estimate is shown only while ManaOnCastValue is positive, but the division uses
            // spellcraft, as in Refresh.
            if (lord.ManaOnCastValue > 0)
            {
                spellCastingTurnCounter.text = (Mathf.CeilToInt(((float)lord.currentlyCastSpell.ModifiedCastingCost - (float)lord.currentlyCastSpell.currentCastCost) / (float)lord.spellcraft)).ToString();
            }
            else
            {
                spellCastingTurnCounter.text = "-";
            }

            spellCastingName.text = Localization.Localize(lord.currentlyCastSpell.spellName);
        }
        else
        {
            spellCastingName.text = "-";
            spellCastingTurnCounter.text = "-";
        }
        if (lord.itemsCraftingQueue.Count > 0)
        {
            craftingIcon.spriteName = "item_" + lord.itemsCraftingQueue.First().spawnId;
            // Here the crafting estimate divides the remaining cost by spellcraft rounded down;
            // "-" covers zero or negative spellcraft. Example: 40 remaining with spellcraft 8
            // gives 5 turns.
            if (lord.spellcraft <= 0)
               itemCraftingTurnCounter.text = "-";
            else
            itemCraftingTurnCounter.text = (Mathf.CeilToInt(((float)lord.itemsCraftingQueue.First().cost - (float)lord.itemsCraftingQueue.First().currentExpenditure) /(float)Mathf.FloorToInt((float)lord.spellcraft))).ToString();
            craftingProgress.fillAmount = (float)lord.itemsCraftingQueue.First().currentExpenditure / (float)lord.itemsCraftingQueue.First().cost;
            itemCraftingName.text = lord.itemsCraftingQueue.First().type.ToString();
        }
        else
        {
            // With the queue empty, the crafting icon falls back to the "empty_HEAD" sprite.
            craftingIcon.spriteName = "empty_HEAD";
            itemCraftingTurnCounter.text = "-";
            itemCraftingName.text = "-";
        }
        // The main world GUI is refreshed last, so it sees the lord's newly adjusted designations.
        WorldGlobal.gui.Refresh();
    }

    /// <summary>
    /// Only one research slot stays selected: every other selected slot is deselected before the
    /// choice is stored.
    /// </summary>
    public void SetResearch(ResearchItem res)
    {
        foreach (ResearchItem spell in researchItems)
        {
            if (spell.selected && spell != res)
            {
                spell.Deselect();
            }
        }
        (WorldTurnManager.currentFaction as WorldSorcererLord).currentlyResearchedSpell = (WorldTurnManager.currentFaction as WorldSorcererLord).potentialSpells[res.spell.id];
        RefreshBalls();
    }

    /// <summary>
    /// Fills research slots in the order of spellsToResearch. When getAll is false, only spells
    /// that list the given circle are kept.
    /// </summary>
    public void ResearchTab(SpellCircle circle, bool getAll)
    {
        int index = 0;
        foreach (KeyValuePair<int, GeneralSpell> spell in lord.spellsToResearch)
        {
            bool add = false;
            // The slot at the current index is switched on before the circle test. A skipped spell
            // leaves it on, but the next match reuses that index, and the loop at the end hides
            // any slot past the final count.
            NGUITools.SetActive(researchItems[index].gameObject, true);
            if (!getAll)
            {
                foreach (SpellCircle spellCircle in spell.Value.spellCircles)
                {
                    if (spellCircle == circle)
                    {
                        add = true;
                    }
                }
                if (!add)
                    continue;
            }
            IconsManager.SetIcon(spell.Value, researchItems[index].icon);
            researchItems[index].name.key = spell.Value.spellName;
            researchItems[index].name.Localize();
            if (lord.potentialCombatSpells.ContainsKey(spell.Key))
                NGUITools.SetActive(researchItems[index].battleIcon.gameObject, true);
            else
                NGUITools.SetActive(researchItems[index].battleIcon.gameObject, false);
            if (lord.potentialWorldSpells.ContainsKey(spell.Key))
                NGUITools.SetActive(researchItems[index].worldIcon.gameObject, true);
            else
                NGUITools.SetActive(researchItems[index].worldIcon.gameObject, false);
            int currentResearch = spell.Value.currentResearchCost;
            int requiredResearch = spell.Value.ManaResearchCost;
            // Shows only the required cost while research is unfinished, and "current/required"
            // once the two values are equal.
            if (currentResearch != requiredResearch)
            {
                researchItems[index].cost.text = requiredResearch.ToString();
            }
            else
            {
                researchItems[index].cost.text = currentResearch.ToString() + "/" + requiredResearch.ToString();
            }
            index++;
        }
        for (int j = 0; j < index; j++)
            NGUITools.SetActive(researchItems[j].gameObject, true);
        for (int i = index; i < researchItems.Length; i++)
        {
            NGUITools.SetActive(researchItems[i].gameObject, false);
        }
    }

    /// <summary>
    /// Same packing as ResearchTab, applied to the strategic spellbook and the cast slots.
    /// </summary>
    public void CastingTab(SpellCircle circle, bool getAll)
    {
        int index = 0;
        foreach (KeyValuePair<int, StrategicSpell> spell in lord.strategicSpellbook)
        {
            // Stops once every cast slot is used, so spells beyond the slot count are not shown.
            if (index >= castItems.Length) break;
            bool add = false;
            NGUITools.SetActive(castItems[index].gameObject, true);
            if (!getAll)
            {
                foreach (SpellCircle spellCircle in spell.Value.spellCircles)
                {
                    if (spellCircle == circle)
                    {
                        add = true;
                    }
                }
                if (!add)
                    continue;
            }
            IconsManager.SetIcon(spell.Value, castItems[index].icon);
            castItems[index].name.key = spell.Value.spellName;
            castItems[index].name.Localize();
            index++;
        }
        // The loops after CastingTab toggle castItems, so unused cast slots are hidden.
        for (int j = 0; j < index; j++)
            NGUITools.SetActive(castItems[j].gameObject, true);
        for (int i = index; i < castItems.Length; i++)
        {
            NGUITools.SetActive(castItems[i].gameObject, false);
        }
    }

    /// <summary>
    /// Opens the research panel as a modal view: it hides the army buttons, registers the panel as
    /// an active window, shows the blackout, and disables the magic panel until CloseResearchPanel
    /// undoes these steps.
    /// </summary>
    public void PrepareResearchPanel()
    {
        WorldGUI.armyInfo.ActivateButtons(false);
        GetLord();
        WorldGlobal.gui.activeGUIWindow.Add(WorldGlobal.gui.researchPanel.gameObject.GetComponent<GenericGUIWindow>());
        NGUITools.SetActive(blackout.gameObject, true);
        WorldGlobal.gui.magicPanel.enabled = false;
        NGUITools.SetActive(WorldGlobal.gui.researchPanel.gameObject, true);
        var circles = new List<SpellCircle>();
        int index = 0;
        // One slot per spell, in dictionary order; slots are indexed without a bound check against
        // researchItems.Length.
        foreach (KeyValuePair<int, GeneralSpell> spell in lord.spellsToResearch)
        {
            NGUITools.SetActive(researchItems[index].gameObject, true);
            researchItems[index].Activate();
            researchItems[index].spell = spell.Value;
            // Tiers 1–9 become Roman numerals; any other tier shows "-".
            researchItems[index].tier.text = GetRomanTier(spell.Value.tier);
            // The circle badge sprite name is "small_" plus the lowercased circle name. The second
            // badge appears only for spells with two or more circles.
            researchItems[index].firstCircle.spriteName ="small_" + spell.Value.spellCircles[0].ToString().ToLower();
            if (spell.Value.spellCircles.Length > 1)
            {
                researchItems[index].secondCircle.enabled = true;
                researchItems[index].secondCircle.spriteName = "small_" + spell.Value.spellCircles[1].ToString().ToLower();
            }
            else
                researchItems[index].secondCircle.enabled = false;
            for (int i = 0; i < spell.Value.spellCircles.Length; i++)
            {
                if (!circles.Contains(spell.Value.spellCircles[i]))
                    circles.Add(spell.Value.spellCircles[i]);
            }

            researchItems[index].description.text = Localization.Localize("spell" + spell.Value.spellName + "desc");
            // The new flag moves from the spell to the slot and is cleared on the spell, so the
            // glow particles are shown on one opening only.
            if (spell.Value.isNew)
            {
                researchItems[index].isNew = true;
                spell.Value.isNew = false;
            }
            IconsManager.SetIcon(spell.Value, researchItems[index].icon);
            researchItems[index].name.key = spell.Value.spellName;
            researchItems[index].name.Localize();

            if (lord.potentialCombatSpells.ContainsKey(spell.Key))
                NGUITools.SetActive(researchItems[index].battleIcon.gameObject, true);
            else
                NGUITools.SetActive(researchItems[index].battleIcon.gameObject, false);
            if (lord.potentialWorldSpells.ContainsKey(spell.Key))
                NGUITools.SetActive(researchItems[index].worldIcon.gameObject, true);
            else
                NGUITools.SetActive(researchItems[index].worldIcon.gameObject, false);

            // The spell being researched shows "done/total" against ModifiedResearchCost and a
            // progress bar in place of its description.
            if (lord.currentlyResearchedSpell != null && lord.currentlyResearchedSpell.id == spell.Key)
            {
                researchItems[index].cost.text = spell.Value.currentResearchCost.ToString() + "/" + spell.Value.ModifiedResearchCost.ToString();
                researchItems[index].progressBar.SetActive(true);
                researchItems[index].description.enabled = false;
                researchItems[index].progressSprite.fillAmount = (float)spell.Value.currentResearchCost / (float)spell.Value.ModifiedResearchCost;
            }
            else
            {
                researchItems[index].description.enabled = true;
                researchItems[index].progressBar.SetActive(false);
                //Check if spell was partially researched
                if (spell.Value.currentResearchCost > 0)
                    researchItems[index].progressSprite.fillAmount = (float)spell.Value.currentResearchCost / (float)spell.Value.ModifiedResearchCost;
                else // if cost is already 0 -> show Modified
                    researchItems[index].cost.text = spell.Value.ModifiedResearchCost.ToString();              
                
            }
            index++;
        }
        // Slots past the number of research spells are deactivated, so leftovers from an earlier,
        // longer list disappear.
        for (int i = lord.spellsToResearch.Count; i < researchItems.Length; i++)
            researchItems[i].Deactivate();


        // Particles are enabled for every slot still flagged as new, including flags set on this
        // call.
        foreach (ResearchItem ri in researchItems)
        {
            if (ri.isNew == true)
                ri.particles.gameObject.SetActive(true);
        }

        //fire research tutorial popup
        Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Research, UIAnchor.Side.TopLeft);
    }

    public void CloseResearchPanel()
    {
        // The panel refuses to close while spells remain to research and none is chosen, so the
        // player must pick one first.
        if (lord.currentlyResearchedSpell == null && lord.spellsToResearch.Count > 0)
        {
            return;
        }
        CloseSpellInfo(WorldGlobal.gui.researchPanel.GetComponent<ResearchPanel>().left);
        CloseSpellInfo(WorldGlobal.gui.researchPanel.GetComponent<ResearchPanel>().right);
        // With nothing left to research, the panel closes and the research icon is hidden.
        if (lord.spellsToResearch.Count == 0)
        {
            WorldGlobal.gui.activeGUIWindow.Remove(WorldGlobal.gui.researchPanel.gameObject.GetComponent<GenericGUIWindow>());
            NGUITools.SetActive(blackout.gameObject, false);
            WorldGlobal.gui.magicPanel.enabled = true;
            researchIcon.enabled = false;
            NGUITools.SetActive(WorldGlobal.gui.researchPanel.gameObject, false);
        }

        else
        {
            WorldGlobal.gui.activeGUIWindow.Remove(WorldGlobal.gui.researchPanel.gameObject.GetComponent<GenericGUIWindow>());
            WorldGlobal.gui.magicPanel.enabled = true;
            WorldGUI.main.turnCounterLabel.enabled = true;
            NGUITools.SetActive(blackout.gameObject, false);
            researchIcon.enabled = true;
            // After the early return above, this branch always has a chosen spell, so this test
            // always passes here and the panel is hidden inside it.
            if (lord.currentlyResearchedSpell != null)
            {
                researchProgress.fillAmount = (float)lord.spellsToResearch[lord.currentlyResearchedSpell.id].currentResearchCost / (float)lord.spellsToResearch[lord.currentlyResearchedSpell.id].ManaResearchCost;
                spellResearchName.text = Localization.Localize(lord.spellsToResearch[lord.currentlyResearchedSpell.id].spellName);
                IconsManager.SetIcon(lord.currentlyResearchedSpell, researchIcon);
                if (lord.TotalResearch > 0)
                {
                    spellResearchTurnCounter.text = Mathf.CeilToInt((float)(lord.spellsToResearch[lord.currentlyResearchedSpell.id].ManaResearchCost - lord.spellsToResearch[lord.currentlyResearchedSpell.id].currentResearchCost) / (float)lord.TotalResearch).ToString();
                }
                else
                {
                    spellResearchTurnCounter.text = "-";
                }
                NGUITools.SetActive(WorldGlobal.gui.researchPanel.gameObject, false);
            }
            WorldGUI.armyInfo.ActivateButtons(true);


            // Closing clears every slot's new flag and glow, so nothing stays highlighted on the
            // next opening.
            foreach (ResearchItem ri in researchItems)
            {
                ri.isNew = false;
                ri.particles.gameObject.SetActive(false);
            }

            WorldGlobal.gui.eotReminder.OneTimeUpdater();
        }
    }
    //SPELL CASTING
    public void RefreshTabs(bool combat = false)
    {
        List<SpellCircle> circles = new List<SpellCircle>();
        if (!combat)
        {
            foreach (StrategicSpell sp in lord.strategicSpellbook.Values)
            {
                foreach (SpellCircle circle in sp.spellCircles)
                {
                    if (!circles.Contains(circle))
                        circles.Add(circle);
                }
            }
        }
        else
        {
            foreach (TacticalSpell tactics in lord.tacticalSpellbook.Values)
            {
                foreach (SpellCircle circle in tactics.spellCircles)
                {
                    if (!circles.Contains(circle))
                        circles.Add(circle);
                }
            }
        }
        // Circles are indexed by their enum value into 13 flags, and castTabs is read at the same
        // 13 indices, so each circle value must be below 13 and castTabs needs at least 13
        // entries.
        bool[] circlesChosen = new bool[13];
        foreach (SpellCircle circle in circles)
        {
            circlesChosen[(int)circle] = true;
        }
        for (int i = 0; i < 13; i++)
        {
            castTabs[i].SetActive(circlesChosen[i]);
            if (combat)
            {
                // Only the chosen circle's tab glows, unless the faction is set to show all or the
                // circle is ALL; in that case only the All tab glows.
                if (!WorldGlobal.currentPlayerFaction.tacticalShowAll && WorldGlobal.currentPlayerFaction.tacticalCircle != SpellCircle.ALL)
                {
                    castTabs[i].GetComponent<MagicCastingTabButton>().glowSprite.enabled = ((int)WorldGlobal.currentPlayerFaction.tacticalCircle == i);
                    allTab.glowSprite.enabled = false;
                }
                else
                {
                    allTab.glowSprite.enabled = true;
                    castTabs[i].GetComponent<MagicCastingTabButton>().glowSprite.enabled = false;

                }

            }
            else
            {
                if (!WorldGlobal.currentPlayerFaction.strategicShowAll && WorldGlobal.currentPlayerFaction.strategicCircle != SpellCircle.ALL)
                {
                    castTabs[i].GetComponent<MagicCastingTabButton>().glowSprite.enabled = ((int)WorldGlobal.currentPlayerFaction.strategicCircle == i);
                    allTab.glowSprite.enabled = false;
                }
                else
                {
                    allTab.glowSprite.enabled = true;
                    castTabs[i].GetComponent<MagicCastingTabButton>().glowSprite.enabled = false;

                }
            }
        }
    }

    /// <summary>
    /// World casting settings are saved on the faction before the combat check, so they are kept
    /// only for the strategic spellbook; the combat path saves its own.
    /// </summary>
    public void PrepareSpellcasting(int start = 0, bool showAll = true, SpellCircle choice = SpellCircle.ALL, SpellbookSortEnum sorting = SpellbookSortEnum.normal)
    {
        if (!showCombat)
        {
            WorldGlobal.currentPlayerFaction.strategicStart = start;
            WorldGlobal.currentPlayerFaction.strategicShowAll = showAll;
            WorldGlobal.currentPlayerFaction.strategicCircle = choice;
            WorldGlobal.currentPlayerFaction.strategicSorting = sorting;
        }

        if (showCombat)
        {
            worldTab.spriteName = "sort_tab";
            combatTab.spriteName = "sorting_selected";
            PrepareCastingPanelCombat(start, showAll, choice, sorting);
            return;
        }

        GetLord();
        combatTab.spriteName = "sort_tab";
        worldTab.spriteName = "sorting_selected";
        WorldGUI.armyInfo.ActivateButtons(false);

        // A start of 0 means a fresh view, so the page index returns to the first page; paging
        // passes a start of page * 8 instead.
        if (start == 0)
            currentCastingPage = 0;
        //Sorting just spells according to current parameters of sorting and choice
        List<StrategicSpell> spellsAvailable = new List<StrategicSpell>();
        // Tier sort filters by currentSortingTier and ignores the circle filter when counting
        // pages; the other sorts filter by circle unless all are shown.
        if (sorting == SpellbookSortEnum.tier)
        {
            spellsAvailable = lord.strategicSpellbook.Values.Where(a => a.tier == currentSortingTier).ToList();
            // Pages round up: 17 spells give ceil(17 / 8) = 3.
            availablePages = Mathf.CeilToInt((float)spellsAvailable.Count() / 8f);
        }
        else
        {
            if (showAll || choice == SpellCircle.ALL)
            {
                spellsAvailable = lord.strategicSpellbook.Values.ToList();
                availablePages = Mathf.CeilToInt((float)lord.strategicSpellbook.Values.Count / 8f);
            }
            else
            {
                spellsAvailable = lord.strategicSpellbook.Values.Where(a => a.spellCircles.Contains(choice)).ToList();
                availablePages = Mathf.CeilToInt((float)spellsAvailable.Count / 8f);
            }
        }
        // Page arrows: one page or fewer hides both. On the last page (availablePages − 1) only
        // "previous" shows, on page 0 only "next" shows, and between them both show. Example: 3
        // pages on page 1 shows both arrows.
        if (availablePages <= 1)
        {
            previousSpellbookPage.SetActive(false);
            nextSpellbookPage.SetActive(false);
        }
        else if (currentCastingPage == availablePages - 1)
        {
            previousSpellbookPage.SetActive(true);
            nextSpellbookPage.SetActive(false);
        }
        else if (currentCastingPage == 0)
        {
            previousSpellbookPage.SetActive(false);
            nextSpellbookPage.SetActive(true);
        }
        else
        {
            previousSpellbookPage.SetActive(true);
            nextSpellbookPage.SetActive(true);
        }
        // Any open info copy is closed before the slots are rebuilt under it.
        CloseSpellInfo(currentSpellbookSide);
        if (lord.storedSpells.Count > 0)
        {
            storedTab.SetActive(true);
        }
        else
            storedTab.SetActive(false);
        // Choosing the ALL circle always counts as showing all, and the result is kept for the
        // page buttons.
        if (choice == SpellCircle.ALL)
            showAll = true;
        showAllCasting = showAll;
        chosenSpellcastingCircle = choice;
        if (!WorldGlobal.gui.activeGUIWindow.Contains(WorldGlobal.gui.castingPanel.GetComponent<GenericGUIWindow>()))
        {
            WorldGlobal.gui.activeGUIWindow.Add(WorldGlobal.gui.castingPanel.GetComponent<GenericGUIWindow>());
        }
        // From here on, lord is the faction whose turn it is.
        lord = WorldTurnManager.currentFaction as WorldSorcererLord;
        NGUITools.SetActive(WorldGlobal.gui.castingPanel.gameObject, true);
        NGUITools.SetActive(blackout.gameObject, true);
        var potentialCircles = new List<SpellCircle>();
        int index = 0;
        int total = 0;
        currentSort = sorting;
        //Sorting spells
        switch (sorting)
        {
            // Normal keeps the spellbook dictionary's enumeration order; alphabetical orders by
            // the spell-name key and cost by ModifiedCastingCost; the tier case filters again by
            // the same tier.
            case SpellbookSortEnum.normal:
                break;
            case SpellbookSortEnum.alphabetical:
                spellsAvailable = spellsAvailable.OrderBy(a => a.spellName).ToList();
                break;
            case SpellbookSortEnum.cost:
                spellsAvailable = spellsAvailable.OrderBy(a => a.ModifiedCastingCost).ToList();
                break;
            case SpellbookSortEnum.tier:
                spellsAvailable = spellsAvailable.Where(a => a.tier == currentSortingTier).ToList();
                break;
            default:
                spellsAvailable = spellsAvailable.ToList();
                break;
        }
        potentialCircles.Clear();
        foreach (StrategicSpell spell in spellsAvailable)
        {
            // Skips the first start spells of the sorted list, the ones on earlier pages: page 2
            // with start 16 skips 16 spells.
            if (total < start) //skipping pages
            {
                total++;
                continue;
            }
            bool create = false;
            foreach (SpellCircle circle in spell.spellCircles)
            {
                if (!showAll && circle == choice)
                    create = true;
                if (!potentialCircles.Contains(circle))
                    potentialCircles.Add(circle);
            }
            // The check runs after the circle scan, so a ninth fitting spell stops the fill and at
            // most eight slots (indices 0–7) are used.
            if (index > 7)
                break;
            if (create || showAll)
            {
                NGUITools.SetActive(castItems[index].gameObject, true);
                castItems[index].Activate();
                castItems[index].isStored = false;
                castItems[index].spell = spell;

                // The spell being cast shows "spent/total" and its progress bar, and its cast and
                // infuse mini panels are hidden.
                if (lord.currentlyCastSpell != null && castItems[index].spell.id == lord.currentlyCastSpell.id)
                {
                    castItems[index].progressBar.SetActive(true);
                    if (lord.currentlyCastSpell.currentCastCost > 0)
                        castItems[index].progressSprite.fillAmount = (float)lord.currentlyCastSpell.currentCastCost / (float)lord.currentlyCastSpell.ModifiedCastingCost;
                    else
                        castItems[index].progressSprite.fillAmount = 0f;
                    castItems[index].description.enabled = false;
                    castItems[index].castingMiniPanel.normal.SetActive(false);
                    castItems[index].castingMiniPanel.infuse.SetActive(false);
                    castItems[index].costs.SetActive(true);
                    castItems[index].cost.text = lord.currentlyCastSpell.currentCastCost.ToString() + "/" + lord.currentlyCastSpell.ModifiedCastingCost.ToString();
                }
                else
                {
                    castItems[index].progressBar.SetActive(false);
                    // The infusion count is reset on the spell object taken from the spellbook,
                    // not on a copy made for the slot.
                    castItems[index].spell.overloadCount = 0;
                    castItems[index].description.enabled = true;
                    castItems[index].description.text = Localization.Localize("spell" + spell.spellName + "desc");
                    castItems[index].cost.text = spell.ModifiedCastingCost.ToString();
                }
                IconsManager.SetIcon((GeneralSpell)spell, castItems[index].icon);
                castItems[index].name.key = spell.spellName;
                castItems[index].name.Localize();
                castItems[index].tier.text = GetRomanTier(spell.tier);
                castItems[index].firstCircle.spriteName = "small_" + spell.spellCircles[0].ToString().ToLower();
                if (spell.spellCircles.Length > 1)
                {
                    castItems[index].secondCircle.enabled = true;
                    castItems[index].secondCircle.spriteName = "small_" + spell.spellCircles[1].ToString().ToLower();
                }
                else
                    castItems[index].secondCircle.enabled = false;
                index++;
            }
            total++;
        }
        // Unused slots are deactivated so that spells from a previous page do not remain.
        for (int i = index; i < castItems.Length; i++)
        {
            castItems[i].Deactivate();
        }
        // After the fill, the world tabs are rebuilt and the magic panel is disabled while the
        // casting panel is open.
        RefreshTabs(false);
        WorldGlobal.gui.magicPanel.enabled = false;
    }

    /// <summary>
    /// The combat version of PrepareSpellcasting: it saves its settings on the lord's tactical
    /// fields and fills the same slots from the tactical spellbook.
    /// </summary>
    public void PrepareCastingPanelCombat(int start = 0, bool showAll = true, SpellCircle choice = SpellCircle.ALL, SpellbookSortEnum sorting = SpellbookSortEnum.normal)
    {
        if (lord == null) GetLord();

        // Saved every time, unlike the world path, because PrepareSpellcasting returns into this
        // method before its own save is needed.
        lord.tacticalStart = start;
        lord.tacticalShowAll = showAll;
        lord.tacticalCircle = choice;
        lord.tacticalSorting = sorting;
        WorldGUI.armyInfo.ActivateButtons(false);

        if (start == 0)
            currentCastingPage = 0;

        List<TacticalSpell> spellsAvailable = new List<TacticalSpell>();
        if (sorting == SpellbookSortEnum.tier)
        {
            spellsAvailable = lord.tacticalSpellbook.Values.Where(a => a.tier == currentSortingTier).ToList();
            availablePages = Mathf.CeilToInt((float)spellsAvailable.Count() / 8f);
        }
        else
        {
            if (showAll || choice == SpellCircle.ALL)
            {
                spellsAvailable = lord.tacticalSpellbook.Values.ToList();
                availablePages = Mathf.CeilToInt((float)lord.tacticalSpellbook.Values.Count / 8f);
            }
            else
            {
                spellsAvailable = lord.tacticalSpellbook.Values.Where(a => a.spellCircles.Contains(choice)).ToList();
                availablePages = Mathf.CeilToInt((float)spellsAvailable.Count / 8f);
            }
        }
        if (availablePages <= 1)
        {
            previousSpellbookPage.SetActive(false);
            nextSpellbookPage.SetActive(false);
        }
        else if (currentCastingPage == availablePages - 1)
        {
            previousSpellbookPage.SetActive(true);
            nextSpellbookPage.SetActive(false);
        }
        else if (currentCastingPage == 0)
        {
            previousSpellbookPage.SetActive(false);
            nextSpellbookPage.SetActive(true);
        }
        else
        {
            previousSpellbookPage.SetActive(true);
            nextSpellbookPage.SetActive(true);
        }
        CloseSpellInfo(currentSpellbookSide);
        if (lord.storedSpells.Count > 0)
        {
            storedTab.SetActive(true);
        }
        else
            storedTab.SetActive(false);
        if (choice == SpellCircle.ALL)
            showAll = true;
        showAllCasting = showAll;
        chosenSpellcastingCircle = choice;
        if (!WorldGlobal.gui.activeGUIWindow.Contains(WorldGlobal.gui.castingPanel.GetComponent<GenericGUIWindow>()))
        {
            WorldGlobal.gui.activeGUIWindow.Add(WorldGlobal.gui.castingPanel.GetComponent<GenericGUIWindow>());
        }
        lord = WorldTurnManager.currentFaction as WorldSorcererLord;
        NGUITools.SetActive(WorldGlobal.gui.castingPanel.gameObject, true);
        NGUITools.SetActive(blackout.gameObject, true);
        var potentialCircles = new List<SpellCircle>();
        int index = 0;
        int total = 0;
        currentSort = sorting;
        switch (sorting)
        {
            case SpellbookSortEnum.normal:
                break;
            case SpellbookSortEnum.alphabetical:
                spellsAvailable = spellsAvailable.OrderBy(a => a.spellName).ToList();
                break;
            case SpellbookSortEnum.cost:
                spellsAvailable = spellsAvailable.OrderBy(a => a.ModifiedCastingCost).ToList();
                break;
            case SpellbookSortEnum.tier:
                spellsAvailable = spellsAvailable.Where(a => a.tier == currentSortingTier).ToList();
                break;
            default:
                spellsAvailable = spellsAvailable.ToList();
                break;
        }
        potentialCircles.Clear();
        foreach (TacticalSpell spell in spellsAvailable)
        {
            // Same page skip as the world view: the first start spells of the sorted list are
            // passed over.
            if (total < start) //skipping pages
            {
                total++;
                continue;
            }
            bool create = false;
            foreach (SpellCircle circle in spell.spellCircles)
            {
                if (!showAll && circle == choice)
                    create = true;
                if (!potentialCircles.Contains(circle))
                    potentialCircles.Add(circle);
            }
            if (index > 7)
                break;
            if (create || showAll)
            {
                NGUITools.SetActive(castItems[index].gameObject, true);
                castItems[index].Activate();
                castItems[index].isStored = false;
                if (lord.currentlyCastSpell != null && castItems[index].spell.id == lord.currentlyCastSpell.id)
                {
                    castItems[index].progressBar.SetActive(false);
                }
                castItems[index].description.enabled = true;
                castItems[index].description.text = Localization.Localize("spell" + spell.spellName + "desc");
                castItems[index].cost.text = spell.ModifiedCastingCost.ToString();
                IconsManager.SetIcon((GeneralSpell)spell, castItems[index].icon);
                castItems[index].name.key = spell.spellName;
                castItems[index].name.Localize();
                castItems[index].spell = spell;
                // As in the world view, the infusion count is cleared on the tactical spell object
                // itself.
                castItems[index].spell.overloadCount = 0;
                castItems[index].tier.text = GetRomanTier(spell.tier);
                castItems[index].firstCircle.spriteName = "small_" + spell.spellCircles[0].ToString().ToLower();
                if (spell.spellCircles.Length > 1)
                {
                    castItems[index].secondCircle.spriteName = "small_" + spell.spellCircles[1].ToString().ToLower();
                }
                index++;
            }
            total++;

        }
        for (int i = index; i < castItems.Length; i++)
        {
            castItems[i].Deactivate();
        }
        RefreshTabs(true);
        WorldGlobal.gui.magicPanel.enabled = false;


    }

    /// <summary>
    /// Undoes the casting panel's modal state: the info copy is closed, the window is unregistered,
    /// and the blackout is hidden.
    /// </summary>
    public void CloseCastingPanel()
    {
        CloseSpellInfo(currentSpellbookSide);
        WorldGlobal.gui.activeGUIWindow.Remove(WorldGlobal.gui.castingPanel.GetComponent<GenericGUIWindow>());
        NGUITools.SetActive(blackout.gameObject, false);
        // The small casting icon is shown only while a spell is being cast.
        if (lord.currentlyCastSpell != null)
        {
            castingIcon.enabled = true;
            IconsManager.SetIcon(lord.currentlyCastSpell, castingIcon);
        }
        else
            castingIcon.enabled = false;
        
        NGUITools.SetActive(WorldGlobal.gui.castingPanel.gameObject, false);
        // The sliders and labels are rebuilt before deselecting, so the new cast's turn estimate
        // shows at once.
        this.RefreshBalls();
        DeselectSpell();

        WorldGlobal.gui.magicPanel.enabled = true;
        WorldGUI.armyInfo.ActivateButtons(true);
    }

    public void DeselectSpell()
    {
        // Each selected slot gets its description, cost row and info button back, with the mini
        // panels and progress bar hidden. Every slot, selected or not, ends unselected.
        foreach (CastItem item in castItems)
        {
            if (item.selected)
            {
                item.description.enabled = true;
                item.costs.SetActive(false);
                item.castingMiniPanel.normal.SetActive(false);
                item.castingMiniPanel.infuse.SetActive(false);
                item.infoButton.SetActive(true);
                item.costs.SetActive(true);
                item.progressBar.SetActive(false);
            }
            item.selected = false;
        }
    }

    /// <summary>
    /// Uses the last selected slot found, clears the selection flags, and then makes that slot's
    /// spell the lord's current cast.
    /// </summary>
    public void SetCast()
    {
        foreach (CastItem item in castItems)
        {
            if (item.selected)
            {
                picked = item;
                item.selected = false;
            }
        }
        //Cannot switch spells as banished
        if (lord.banished && picked.spell.id != 390)
        {
            return;
        }
        picked.infoButton.SetActive(true);
        picked.selected = true;
        picked.description.enabled = false;
        picked.costs.SetActive(false);
        // The cast is looked up in the strategic spellbook by id, then takes the slot's infusion
        // count and fixes totalCastCost at the modified cost.
        lord.currentlyCastSpell = lord.strategicSpellbook[picked.spell.id];
        lord.currentlyCastSpell.overloadCount = picked.spell.overloadCount;
        lord.currentlyCastSpell.totalCastCost = lord.currentlyCastSpell.ModifiedCastingCost;
        // For this spell id, every other sorcerer meets the caster and receives a forced
        // eternal-war diplomacy request aimed at it.
        if (picked.spell.id == 389)
        {
            foreach (WorldSorcererLord otherLord in WorldTurnManager.Sorcerers)
            {
                if (otherLord == lord)
                    continue;
                WorldTurnManager.MeetTwoLords(otherLord, lord);
                otherLord.AIStats.diplomacyStats[lord].SendRequest(AIDiplomacyRequestMaker.ForceEternalWar());
            }
        }

        //setting excess mana 
        var manaCap = 0;

        // Both branches give the smaller of remaining spellcraft and mana crystals, truncated to
        // an int. Example: 30 remaining with 50 crystals gives a cap of 30.
        if (lord.remainingSpellcraftSpells >= lord.manaCrystals)
            manaCap = (int)lord.manaCrystals;
        else
            manaCap = (int)Mathf.Min((float)lord.remainingSpellcraftSpells, lord.manaCrystals);


        if (manaCap > 0)
        {
            // If the whole cost fits under the cap, it is paid at once: crystals and remaining
            // spellcraft drop, a clone goes to storedSpells, and the current cast is cleared.
            // Example: cost 25 with cap 30 leaves 5 remaining.
            if (lord.currentlyCastSpell.totalCastCost <= manaCap)
            {
                lord.manaCrystals -= lord.currentlyCastSpell.totalCastCost;
                if (lord.isControledByPlayer)
                    StatsAndAchievements.UpdateStat("MANA_ON_SPELLS", lord.currentlyCastSpell.totalCastCost);
                lord.remainingSpellcraftSpells -= lord.currentlyCastSpell.totalCastCost;
                lord.currentlyCastSpell.currentCastCost = 0;
                lord.storedSpells.Add(lord.currentlyCastSpell.Clone());
                if (lord.isControledByPlayer)
                    WorldGUI.infoMessagesManager.CreateNewMessage_Spell(lord.currentlyCastSpell,InfoMessageEnum.CAST, "cast", lord);
                lord.currentlyCastSpell = null;
            }
            else
            {
                // Otherwise the cap is paid toward the cast: with cost 80 and cap 30, 30 is spent
                // and remaining spellcraft goes to 0, so the rest of the cast waits.
                lord.currentlyCastSpell.currentCastCost += manaCap;
                lord.manaCrystals -= manaCap;
                lord.remainingSpellcraftSpells = 0;
            }

        }
        // Runs in every case, including a cap of 0, so the labels and turn estimates follow the
        // new cast state.
        RefreshBalls();
    }

    public void NextCastingPage()
    {
        // Pages are zero-based; PrepareSpellcasting hides the next arrow on the last page (index
        // availablePages − 1).
        if (currentCastingPage == availablePages)
            return;
        CloseSpellInfo(currentSpellbookSide);
        currentCastingPage++;
        DeselectSpell();
        // The start offset is page * 8, and PrepareSpellcasting hands off to the combat view when
        // showCombat is set.
        PrepareSpellcasting(currentCastingPage * 8, showAllCasting, chosenSpellcastingCircle, currentSort);
    }

    public void PreviousCastingPage()
    {
        if (currentCastingPage > 0)
        {
            CloseSpellInfo(currentSpellbookSide);
            currentCastingPage--;
            DeselectSpell();
            PrepareSpellcasting(currentCastingPage * 8, showAllCasting, chosenSpellcastingCircle, currentSort);
        }
    }
    /// <summary>
    /// The base close runs first, then the window's GameObject is deactivated, so OnEnable runs
    /// again on the next opening.
    /// </summary>
    public override void CloseWindow()
    {
        base.CloseWindow();
        gameObject.SetActive(false);
    }

    #region Spellbook Info
    /// <summary>
    /// Covers tiers 1 to 9 only; 0, negatives and values above 9 all return "-".
    /// </summary>
    public string GetRomanTier(int number)
    {
        switch (number)
        {
            case 1:
                return "I";
            case 2:
                return "II";
            case 3:
                return "III";
            case 4:
                return "IV";
            case 5:
                return "V";
            case 6:
                return "VI";
            case 7:
                return "VII";
            case 8:
                return "VIII";
            case 9:
                return "IX";
            default:
                return "-";
        }
    }

    /// <summary>
    /// Shows a research spell's details on the opposite page of the open spellbook. A second click
    /// on the same spell and side closes the view instead.
    /// </summary>
    public void ShowResearchSpellInfo(SpellbookSide side, GeneralSpell spell)
    {
        if (lastSide != null && lastSpell != null && lastSpell == spell && lastSide == side)
        {
            CloseSpellInfo(side.other);
            lastSide = null;
            lastSpell = null;
            return;
        }
        lastSpell = spell;
        lastSide = side;

        // Temporary copies on both sides are destroyed first, so at most one info copy exists at a
        // time.
        if (side.other.temporaryIcon != null)
        {
            GameObject.Destroy(side.other.temporaryIcon.gameObject);
        }
        if (side.temporaryIcon != null)
        {
            GameObject.Destroy(side.temporaryIcon.gameObject);
        }
        foreach (SpellbookContent item in side.other.items)
        {
            item.gameObject.SetActive(false);
        }
        // The source slot is matched by spell id; the clone is placed at the first slot's position
        // on the other side, with its glow, info button and progress bar off.
        var selectedSpell = side.items.Cast<ResearchItem>().ToList().Find(a => a.spell.id == spell.id);
        var newItem = GameObject.Instantiate(selectedSpell.gameObject).GetComponent<SpellbookContent>();
        newItem.transform.parent = side.other.transform;
        newItem.transform.localScale = Vector3.one;
        newItem.gameObject.transform.localPosition = side.other.items[0].transform.localPosition;
        newItem.particles.SetActive(false);
        newItem.infoButton.SetActive(false);
        newItem.description.enabled = true;
        newItem.progressBar.SetActive(false);
        side.other.temporaryIcon = newItem.gameObject;
        side.other.closeInfoButton.SetActive(true);
        side.other.description.gameObject.SetActive(true);
        // The description comes from the tactical dictionary first, then the strategic one, and
        // from the spell itself only when neither has the id.
        if (SpellManager.tacticalSpellDictionary.ContainsKey(spell.id))
        {
            SpellManager.tacticalSpellDictionary[spell.id].GetSpellDescription(side.other.description, false);
        }
        else if (SpellManager.strategicSpellDictionary.ContainsKey(spell.id))
        {
            SpellManager.strategicSpellDictionary[spell.id].GetSpellDescription(side.other.description, false);
        }
        else
            spell.GetSpellDescription(side.other.description, false);
        // CloseSpellInfo is later called with this side when paging or closing, which removes the
        // copy.
        currentSpellbookSide = side.other;
    }
    /// <summary>
    /// Same toggle and cloning as the research version, but the source slot is found by reference
    /// equality on the spell rather than by id.
    /// </summary>
    public void ShowCastSpellInfo(SpellbookSide side, GeneralSpell spell)
    {
        if (lastSide!=null&&lastSpell!=null&&lastSpell==spell && lastSide==side)
        {
            CloseSpellInfo(side.other);
            lastSide = null;
            lastSpell = null;
            return;
        }
        lastSpell = spell;
        lastSide = side;

        if (side.other.temporaryIcon != null)
        {
            GameObject.Destroy(side.other.temporaryIcon.gameObject);
        }
        if (side.temporaryIcon != null)
        {
            GameObject.Destroy(side.temporaryIcon.gameObject);
        }
        foreach (SpellbookContent item in side.other.items)
        {
            item.gameObject.SetActive(false);
        }
        var selectedSpell = side.items.Cast<CastItem>().ToList().Find(a => a.spell == spell);
        var newItem = GameObject.Instantiate(selectedSpell.gameObject).GetComponent<CastItem>();
        newItem.transform.parent = side.other.transform;
        newItem.transform.localScale = Vector3.one;
        newItem.gameObject.transform.localPosition = side.other.items[0].transform.localPosition;
        newItem.particles.SetActive(false);
        newItem.infoButton.SetActive(false);
        newItem.description.enabled = true;
        side.other.temporaryIcon = newItem.gameObject;
        side.other.closeInfoButton.SetActive(true);
        side.other.description.gameObject.SetActive(true);
        spell.GetSpellDescription(side.other.description, false);
        currentSpellbookSide = side.other;

        //Destroy colliders on the info panel copy, to prevent clicks
        GameObject.Destroy(newItem.gameObject.GetComponent<SphereCollider>());
        GameObject.Destroy(newItem.gameObject.GetComponent<BoxCollider>());
    }
    /// <summary>
    /// Tactical overload: it has no second-click toggle and does not reset lastSide or lastSpell.
    /// LINQ First throws when no slot on the side holds this spell.
    /// </summary>
    public void ShowCastSpellInfo(SpellbookSide side, TacticalSpell spell)
    {
        if (side.other.temporaryIcon != null)
        {
            GameObject.Destroy(side.other.temporaryIcon.gameObject);
        }
        if (side.temporaryIcon != null)
        {
            GameObject.Destroy(side.temporaryIcon.gameObject);
        }
        foreach (SpellbookContent item in side.other.items)
        {
            item.gameObject.SetActive(false);
        }
        var selectedSpell = side.items.Cast<CastItem>().ToList().Where(a=>a.spell==spell).First<CastItem>();
        var newItem = GameObject.Instantiate(selectedSpell.gameObject).GetComponent<CastItem>();
        newItem.transform.parent = side.other.transform;
        newItem.transform.localScale = Vector3.one;
        newItem.gameObject.transform.localPosition = side.other.items[0].transform.localPosition;
        newItem.infoButton.SetActive(false);
        newItem.description.enabled = true;
        side.other.temporaryIcon = newItem.gameObject;
        side.other.closeInfoButton.SetActive(true);
        side.other.description.gameObject.SetActive(true);
        spell.GetSpellDescription(side.other.description, false);
        currentSpellbookSide = side.other;

        //Destroy colliders on the info panel copy, to prevent clicks
        GameObject.Destroy(newItem.gameObject.GetComponent<SphereCollider>());
        GameObject.Destroy(newItem.gameObject.GetComponent<BoxCollider>());
    }

    public void CloseSpellInfo(SpellbookSide side)
    {
        // The toggle memory is cleared even when side is null, so the next info request always
        // opens.
        lastSide = null;
        lastSpell = null;
        if (side == null)
            return;
        // temporaryIcon is a GameObject here, so it is destroyed directly; the hidden slots are
        // then shown again.
        GameObject.Destroy(side.temporaryIcon);
        foreach (SpellbookContent item in side.items)
        {
            item.gameObject.SetActive(true);
        }
        side.description.gameObject.SetActive(false);
        side.closeInfoButton.gameObject.SetActive(false);
        currentSpellbookSide = null;
    }
    
    #endregion

    /// <summary>
    /// Marks the slot as the infusion target and swaps its description and costs for a mini panel.
    /// The infuse panel appears only for spells with a positive increaseManaCost, and the normal
    /// panel otherwise.
    /// </summary>
    public void PrepareInfusion(CastItem picked)
    {
        currentlyInfusedSpell = picked;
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

    public void InfuseSpell(int step)
    {
        if (currentlyInfusedSpell == null || currentlyInfusedSpell.spell == null)
        {
            return;
        }

        // The step is written to the slot's spell, and the label shows it out of 10. The cost
        // label is read after the count is written.
        currentlyInfusedSpell.spell.overloadCount = step;
        currentlyInfusedSpell.infusionCount.text = string.Format(Localization.Localize("worldCasting_infusion"), step.ToString() + "/10");
        currentlyInfusedSpell.infusedCosts.text = (currentlyInfusedSpell.spell as StrategicSpell).ModifiedCastingCost.ToString();
    }

    /// <summary>
    /// Lists the lord's stored spells in the cast slots. The page arrows are hidden, so only the
    /// first eight stored spells can be reached.
    /// </summary>
    public void ShowStoredSpells()
    {
        CloseSpellInfo(currentSpellbookSide);
        previousSpellbookPage.SetActive(false);
        nextSpellbookPage.SetActive(false);
        if (!WorldGlobal.gui.activeGUIWindow.Contains(WorldGlobal.gui.castingPanel.GetComponent<GenericGUIWindow>()))
        {
            WorldGlobal.gui.activeGUIWindow.Add(WorldGlobal.gui.castingPanel.GetComponent<GenericGUIWindow>());
        }
        DeselectSpell();
        lord = WorldTurnManager.currentFaction as WorldSorcererLord;
        NGUITools.SetActive(WorldGlobal.gui.castingPanel.gameObject, true);
        int index = 0;
        int total = 0;
        foreach (StrategicSpell spell in lord.storedSpells)
        {
            if (index > 7)
                break;
            NGUITools.SetActive(castItems[index].gameObject, true);
            // isStored marks these slots as stored spells; the cost rows are hidden because these
            // spells have already been paid for.
            castItems[index].isStored = true;
            castItems[index].Activate();
            castItems[index].spell = spell;
            castItems[index].progressBar.SetActive(false);
            castItems[index].spell.overloadCount = 0;
            castItems[index].costs.gameObject.SetActive(false);
            IconsManager.SetIcon(spell, castItems[index].icon);
            castItems[index].name.key = spell.spellName;
            castItems[index].name.Localize();
            castItems[index].tier.text = GetRomanTier(spell.tier);
            castItems[index].firstCircle.spriteName = "small_" + spell.spellCircles[0].ToString().ToLower();
            castItems[index].description.text = Localization.Localize("spell" + spell.spellName + "desc");
            if (spell.spellCircles.Length > 1)
            {
                castItems[index].secondCircle.spriteName = "small_" + spell.spellCircles[1].ToString().ToLower();
            }
            index++;
            total++;
        }
        for (int i = index; i < castItems.Length; i++)
        {
            castItems[i].Deactivate();
        }
    }

    public void HideStoredSpells()
    {

    }

    /// <summary>
    /// The current cast becomes a fresh clone of the stored spell, on the faction whose turn it is;
    /// the stored list itself is not changed here.
    /// </summary>
    public void CastStoredSpell(CastItem item)
    {
        (WorldTurnManager.currentFaction as WorldSorcererLord).currentlyCastSpell = (item.spell as StrategicSpell).Clone();
    }
}
