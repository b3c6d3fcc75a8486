/*
 * Builds the arena army picker: two unit lists, one per side, each filtered by the race chosen for
 * that side, plus two grids of units already chosen. ShowFirstTime empties the chosen armies and
 * their grids and narrows legalRaces, and after activation both unit lists are filled. The chosen
 * armies live in ArenaPanel.unitsToCreate1 (left, player) and unitsToCreate2 (right).
 * RefreshSelectedGrid rebuilds a side's portraits from those lists, so code that edits them calls
 * it afterwards, as RandomArmiesButton does. Most members reach the panel through
 * MainGUI.me.armiesSelection rather than this.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArmiesSelectionPanel : MainGUIGenericPanel
{
    public UIGrid leftGrid;
    public UIGrid rightGrid;
    public UIGrid leftSelectedGrid;
    public UIGrid rightSelectedGrid;

    public UIDraggablePanel leftDragPanel;
    public UIDraggablePanel rightDragPanel;

    public UIScrollBar leftUnitsScroll;
    public UIScrollBar rightUnitsScroll;

    public ArenaUnitTemplate arenaUnitTemplate;
    public ArenaSelectedUnit selectedUnitTemplate;

    /// <summary>
    /// Race whose units the left list shows; ShowLeftUnits reads it, so it must be set before that
    /// method is called (the right side works the same way).
    /// </summary>
    public FactionRace selectedLeftRace = FactionRace.HIGH_MEN;
    public FactionRace selectedRightRace = FactionRace.HIGH_MEN;
    /// <summary>
    /// Races offered for selection; ShowFirstTime keeps only those in
    /// DLCManager.availableStartRaces and then appends ANIMALS and SUMMONS.
    /// </summary>
    public List<FactionRace> legalRaces = new List<FactionRace>();
    /// <summary>
    /// One portrait per distinct template in the left army, kept so RefreshSelectedGrid can find an
    /// existing portrait and raise its counter.
    /// </summary>
    public List<ArenaSelectedUnit> leftSelectedPortraits = new List<ArenaSelectedUnit>();
    public List<ArenaSelectedUnit> rightSelectedPortraits = new List<ArenaSelectedUnit>();

    public UILabel leftRaceLabel;
    public UILabel rightRaceLabel;

    public UIScrollBar leftScroll;
    public UIScrollBar rightScroll;

    /// <summary>
    /// Scroll panels that chosen-unit portraits are attached to for dragging; RefreshSelectedGrid
    /// sets them on each new portrait.
    /// </summary>
    public UIDraggablePanel leftClipper;
    public UIDraggablePanel rightClipper;

    protected override void ShowFirstTime()
    {
        // Every first showing starts with empty armies: the portrait lists, the ArenaPanel unit
        // lists and the grid children are cleared together so they cannot disagree.
        MainGUI.me.armiesSelection.leftSelectedPortraits.Clear();
        MainGUI.me.armiesSelection.rightSelectedPortraits.Clear();
        ArenaPanel.unitsToCreate1.Clear();
        ArenaPanel.unitsToCreate2.Clear();
        Utils.DestroyChildrenImmidiate(MainGUI.me.armiesSelection.leftSelectedGrid.transform);
        Utils.DestroyChildrenImmidiate(MainGUI.me.armiesSelection.rightSelectedGrid.transform);

        // The filter runs before the two appends, so ANIMALS and SUMMONS are added whether or not
        // they are start races.
        legalRaces = legalRaces.Where(r => DLCManager.availableStartRaces.Contains(r)).ToList();
        legalRaces.Add(FactionRace.ANIMALS);
        legalRaces.Add(FactionRace.SUMMONS);
    }

    protected override void ShowFirstTimeAfterSetActive()
    {
        ShowLeftUnits();
        ShowRightUnits();
    }

    public void ShowLeftUnits()
    {
        // The list contents are replaced below, so the scroll goes back to the start.
        leftUnitsScroll.scrollValue = 0f;

        // Templates flagged arenaDisable are hidden unless WorldGlobal.devMode is set; ordering by
        // id keeps the order the same between calls.
        var collection = Singleton<WorldArmyManager>.Me.unitsTemplate.Values
                                       .Where(t => (!t.arenaDisable || WorldGlobal.devMode) && t.race == selectedLeftRace)
                                       .OrderBy(t => t.id)
                                       .ToList();

        // Old entries are removed before new ones are added, so the list holds only the current
        // race.
        Utils.DestroyChildrenImmidiate(leftGrid.transform);

        foreach (var template in collection)
        {
            // Templates that DLCManager reports as unavailable are skipped here rather than in the
            // query above.
            if (!DLCManager.IsAvailable(template))
            {
                continue;
            }
            var instance = Instantiate(arenaUnitTemplate, Vector3.zero, Quaternion.identity) as ArenaUnitTemplate;
            // Assigning parent keeps the world scale, so localScale is reset to one to give the
            // entry its prefab size inside the grid.
            instance.transform.parent = leftGrid.transform;
            instance.transform.localScale = Vector3.one;
            // Marks entries of the left list as player units; ShowRightUnits sets false.
            instance.isPlayer = true;
            instance.template = template;
            instance.nameLabel.text = Localization.instance.Get("unit_" + template.id);
            instance.transform.GetComponent<UIDragPanelContents>().draggablePanel = leftDragPanel;
            IconsManager.SetIcon(template, instance.icon);
        }

        // Asks the grid to lay out the new children.
        leftGrid.repositionNow = true;
        leftRaceLabel.text = Localization.Localize(selectedLeftRace.ToString());
    }

    public void ShowRightUnits()
    {
        rightUnitsScroll.scrollValue = 0f;

        var collection = Singleton<WorldArmyManager>.Me.unitsTemplate.Values
                                        .Where(t => (!t.arenaDisable || WorldGlobal.devMode) && t.race == selectedRightRace)
                                        .OrderBy(t => t.id)
                                        .ToList();
        Utils.DestroyChildrenImmidiate(rightGrid.transform);
        foreach (var template in collection)
        {
            if (!DLCManager.IsAvailable(template))
            {
                continue;
            }

            ArenaUnitTemplate instance = Instantiate(arenaUnitTemplate, Vector3.zero, Quaternion.identity) as ArenaUnitTemplate;
            instance.transform.parent = rightGrid.transform;
            instance.transform.localScale = Vector3.one;
            instance.isPlayer = false;
            instance.template = template;
            instance.nameLabel.text = Localization.instance.Get("unit_" + template.id);
            instance.transform.GetComponent<UIDragPanelContents>().draggablePanel = rightDragPanel;
            IconsManager.SetIcon(template, instance.icon);
        }

        rightGrid.repositionNow = true;
        rightRaceLabel.text = Localization.Localize(selectedRightRace.ToString());
    }

    public void AddSelectedUnit(WorldUnitTemplate template, bool forPlayer)
    {
    }

    /// <summary>
    /// Rebuilds one side's portrait grid from its ArenaPanel list: true uses unitsToCreate1 and the
    /// left grid, false uses unitsToCreate2 and the right grid. Repeated templates share one
    /// portrait whose counter rises once per occurrence; for example [A, A, B] gives two portraits,
    /// with A counted twice and B once.
    /// </summary>
    public void RefreshSelectedGrid(bool player)
    {
        if (player == true)
        {
            MainGUI.me.armiesSelection.leftSelectedPortraits.Clear();
            Utils.DestroyChildrenImmidiate(MainGUI.me.armiesSelection.leftSelectedGrid.transform);
            foreach (var templ in ArenaPanel.unitsToCreate1)
            {
                // The portrait list was just cleared, so this only finds portraits created earlier
                // in this same loop.
                ArenaSelectedUnit portait = MainGUI.me.armiesSelection.leftSelectedPortraits.Find(a => a.template == templ);

                if (portait == null)
                {
                    portait = Instantiate(MainGUI.me.armiesSelection.selectedUnitTemplate);
                    portait.transform.parent = MainGUI.me.armiesSelection.leftSelectedGrid.transform;
                    portait.transform.localScale = Vector3.one;
                    portait.template = templ;
                    portait.nameLabel.text = Localization.Localize("unit_" + templ.id);
                    portait.isPlayer = true;
                    IconsManager.SetIcon(templ, portait.icon);
                    portait.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = MainGUI.me.armiesSelection.leftClipper;
                    MainGUI.me.armiesSelection.leftSelectedPortraits.Add(portait);
                }
                // Runs for new and found portraits alike, so each list entry is counted exactly
                // once.
                portait.CounterUp(true);
                MainGUI.me.armiesSelection.leftSelectedGrid.repositionNow = true;
            }
        }
        else
        {
            MainGUI.me.armiesSelection.rightSelectedPortraits.Clear();
            Utils.DestroyChildrenImmidiate(MainGUI.me.armiesSelection.rightSelectedGrid.transform);
            foreach (var templ in ArenaPanel.unitsToCreate2)
            {
                ArenaSelectedUnit portait = MainGUI.me.armiesSelection.rightSelectedPortraits.Find(a => a.template == templ);

                if (portait == null)
                {
                    portait = Instantiate(MainGUI.me.armiesSelection.selectedUnitTemplate);
                    portait.transform.parent = MainGUI.me.armiesSelection.rightSelectedGrid.transform;
                    portait.transform.localScale = Vector3.one;
                    portait.template = templ;
                    portait.nameLabel.text = Localization.Localize("unit_" + templ.id);
                    portait.isPlayer = false;
                    IconsManager.SetIcon(templ, portait.icon);
                    portait.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = MainGUI.me.armiesSelection.rightClipper;
                    MainGUI.me.armiesSelection.rightSelectedPortraits.Add(portait);
                }
                portait.CounterUp(true);
                MainGUI.me.armiesSelection.rightSelectedGrid.repositionNow = true;
            }
        }
    }
}
