/*
 * Lists the turn-based requests the viewed lord holds with each other sorcerer lord it has met,
 * one grid entry per request. Show fills the popup with the names of met lords and selects the
 * first one. The popup's change event, subscribed in Awake, then runs OnLordChange, which rebuilds
 * the grid. Show must run before OnLordChange, because that handler reads the lord field Show
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DiplomacyTreatiesPanel : DiplomacyTabPanel
{
    public UIGrid tbGrid;
    public GameObject tbEntryTemplate;
    public GameObject content;

    public UIPopupList lordsSelection;

    public UISprite icon, frame;

    WorldSorcererLord lord;

    public UILabel infoLabel;

    void Awake()
    {
        lordsSelection.onSelectionChange += OnLordChange;
    }

    public override void Show(WorldSorcererLord lord)
    {
        gameObject.SetActive(true);

        content.SetActive(true);

        infoLabel.text = string.Empty;

        lordsSelection.items = new List<string>();
        this.lord = lord;
        foreach (var l in lord.AIStats.diplomacyStats.Where(ll => ll.Value.everMet).Select(ll => ll.Key).Cast<WorldSorcererLord>())
        {
            lordsSelection.items.Add(l.Name);
        }

        // Unhallowed lords see only a message, even if they have met other lords.
        if (lord.race == FactionRace.UNHALLOWED)
        {
            content.SetActive(false);
            infoLabel.text = Localization.Localize("dipUHLordTreaties");
        }
        else if (lordsSelection.items.Count > 0)
        {
            // Calling the handler directly rebuilds the grid even when the first name is already
            // selected.
            if (lordsSelection.selection == lordsSelection.items[0])
            {
                OnLordChange(lordsSelection.selection);
            }
            else
            {
                lordsSelection.selection = lordsSelection.items[0];
            }
        }
        else
        {
            infoLabel.text = Localization.Localize("dipNoLords");
            content.SetActive(false);
        }
    }

    public override void ResetTab()
    {
        // Rebuilds the grid for whichever lord is currently selected.
        OnLordChange(lordsSelection.selection);
    }

    public override void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnLordChange(string item)
    {
        // Old entries are cleared first, so entries do not pile up across selections.
        Utils.DestroyChildrenImmidiate(tbGrid.transform);

        // The other lord is found by display name, and the first match is used.
        var nlord = WorldTurnManager.Sorcerers.Find(s => s.Name == item);

        IconsManager.SetIcon(nlord, icon);
        frame.color = nlord.factionColor;

        var breakableTreaties = lord.AIStats.diplomacyStats[(WorldFaction)nlord].AllTurnBasedRequests;
        var whichCanBreak = lord.AIStats.diplomacyStats[(WorldFaction)nlord].BreakableTurnBasedRequests;

        if (breakableTreaties.Count == 0)
        {
            infoLabel.text = Localization.Localize("dipNoRequests");
        }
        else
        {
            infoLabel.text = string.Empty;
        }

        foreach (var treaty in breakableTreaties)
        {
            var ge = GameObject.Instantiate<GameObject>(tbEntryTemplate);
            ge.transform.parent = tbGrid.transform;
            ge.transform.localPosition = Vector3.zero;
            ge.transform.localScale = Vector3.one;
            // Each entry is told whether its request is in the breakable subset.
            ge.GetComponent<DiplomacyTBEntry>().Init(treaty, whichCanBreak.Contains(treaty));
        }

        tbGrid.Reposition();
    }
}
