/*
 * Lets a sender lord (a side) build an offer to a lord it has met (b side) and works out what kind
 * of request it is. Show fills the lord popup, and choosing a lord runs OnLordChange, which calls
 * ResetTab and then GetRequest. ResetTab collapses and re-initializes the action buttons, empties
 * both subject grids and rebuilds the threat popup from the relation state and recent history.
 * GetRequest turns the subject buttons under both grids into a request, sets mainKey from which
 * sides are filled and refreshes the proceed label. In dev mode OnGUI shows gold valuations of the
 * current request from either lord's point of view.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class DiplomacyOffersPanel : DiplomacyTabPanel
{
    /// <summary>
    /// Text drawn by OnGUI in dev mode; each refresh button click replaces it.
    /// </summary>
    private string devString = string.Empty;

    public UIGrid aSideSubjects, bSideSubjects;
    public UIGrid aSideActions, bSideActions;

    public GameObject actionTemplate, content;
    public GameObject aSideContent, bSideContent;
    public GameObject aSidePlayerName, bSidePlayerName;

    public DiplomacySubjectButton goldTemplate, goldTurnTemplate;
    public DiplomacySubjectButton manaTemplate, manaTurnTemplate;
    public DiplomacySubjectButton worldResTemplate, worldResTurnTemplate;
    public DiplomacySubjectButton simpleTemplate;

    public UIPopupList lordsPopUp, threatsPopUp;

    public WorldSorcererLord aLord, bLord;
    /// <summary>
    /// Needs bLord set and present as a key in the sender's diplomacyStats, so it is only usable
    /// after OnLordChange has found a recipient.
    /// </summary>
    public AIDiplomacyStats ASidedStats
    {
        get { return aLord.AIStats.diplomacyStats[bLord]; }
    }

    public WorldSorcererLord ASidedLord
    {
        get { return aLord; }
    }

    public WorldSorcererLord BSidedLord
    {
        get { return bLord; }
    }

    /// <summary>
    /// Written by GetRequest and read by RefreshProceedButton for the label text and threat popup
    /// visibility.
    /// </summary>
    public AIDiplomacyKey mainKey;

    public UISprite aIcon, bIcon;
    public UISprite aFrame, bFrame;

    public UILabel aSidePlayerNameLabel;
    public UILabel bSidePlayerNameLabel;
    public UILabel infoLabel;
    public UILabel proccedLabel;

    /// <summary>
    /// Builds a new list on every access, a-side children first, taking a DiplomacyActionButton
    /// from each child of both action grids.
    /// </summary>
    public List<DiplomacyActionButton> AllActions
    {
        get {
            List<DiplomacyActionButton> list = new List<DiplomacyActionButton>();

            foreach(Transform t in aSideActions.transform)
            {
                list.Add(t.GetComponent<DiplomacyActionButton>());
            }

            foreach (Transform t in bSideActions.transform)
            {
                list.Add(t.GetComponent<DiplomacyActionButton>());
            }

            return list;
        }
    }

    /// <summary>
    /// Subscribing once here routes every later popup selection change, including the one Show
    /// makes, to OnLordChange.
    /// </summary>
    void Awake()
    {
        lordsPopUp.onSelectionChange += OnLordChange;
    }

    /// <summary> Is is going to be shoe for sender - so its sender field </summary>
    public override void Show(WorldSorcererLord lord)
    {
        this.gameObject.SetActive(true);

        // bLord is cleared so an earlier recipient does not linger; only OnLordChange sets it
        // again.
        aLord = lord;
        bLord = null;

        aSidePlayerNameLabel.text = aLord.Name;

        lordsPopUp.items = new List<string>();
        // Only lords whose stats mark everMet are listed, by name; OnLordChange maps the chosen
        // name back to a lord.
        foreach (WorldSorcererLord s in
            lord.AIStats.diplomacyStats.Where(kvp => kvp.Value.everMet).Select(kvp => kvp.Key)) lordsPopUp.items.Add(s.Name);

        if (lord.race == FactionRace.UNHALLOWED)
        {
            content.SetActive(false);
            infoLabel.text = Localization.Localize("dipMeUHLordOffers");
        }
        else if (lordsPopUp.items.Count == 0) { content.SetActive(false); infoLabel.text = Localization.Localize("dipNoLords"); }
        else
        {
            content.SetActive(true);
            infoLabel.text = string.Empty;
            // Assigning the value that is already selected may not raise onSelectionChange, so in
            // that case the handler is called directly; otherwise the assignment triggers it.
            if (lordsPopUp.selection == lordsPopUp.items[0]) OnLordChange(lordsPopUp.selection);
            else lordsPopUp.selection = lordsPopUp.items[0];
        }

        if (aLord != null)
        {
            IconsManager.SetIcon(aLord.template, aIcon);
            aFrame.color = aLord.factionColor;
        }

        // bLord is non-null here only if OnLordChange found a recipient during the selection
        // above.
        if (bLord != null)
        {
            bIcon.transform.parent.gameObject.SetActive(true);
            IconsManager.SetIcon(bLord.template, bIcon);
            bFrame.color = bLord.factionColor;
        }
    }

    public void OnLordChange(string item)
    {
        // Takes the first sorcerer whose name matches; if none matches, bLord is null and the tab
        // is left as it was.
        bLord = WorldTurnManager.Sorcerers.Find(s => s.Name == item);

        if (bLord != null) 
        {
            IconsManager.SetIcon(bLord.template, bIcon);
            bFrame.color = bLord.factionColor;
            // Reset runs first, so GetRequest computes mainKey and the proceed label from the
            // grids and threat choice that ResetTab leaves.
            ResetTab();
            GetRequest();
        }
    }

    public override void ResetTab()
    {
        // Eternal war only sets the info text; the reset below still runs.
        if (ASidedStats.CurrentState == AIRelationsState.ETERNAL_WAR)
        {
            infoLabel.text = Localization.Localize("dipEternalWarOffers");
        }

        // Expanded actions are collapsed before Init and before their subjects are destroyed;
        // AllActions is rebuilt on each use here.
        AllActions.Where(a => a.Expanded).ToList().ForEach(a => a.OnExpand(false));
        AllActions.ForEach(a => a.Init());
        Utils.DestroyChildrenImmidiate(aSideSubjects.transform);
        Utils.DestroyChildrenImmidiate(bSideSubjects.transform);
        // CheckAction runs only after both subject grids have been emptied.
        AllActions.ForEach(a => a.CheckAction(a.subjectGrid));

        threatsPopUp.items.Clear();

        AIDiplomacyStats stats = aLord.AIStats.diplomacyStats[bLord];

        // BLANK is always the first entry. Each threat is listed only when the relation allows it
        // and no history entry toward this recipient gave the same threat within its turn window:
        // with threatWarTurnCount 5 and a war threat on turn 10, the check 10 + 5 > turnCounter
        // keeps it hidden through turn 14 and lists it again on turn 15.
        threatsPopUp.items.Add(AIDiplomacyThreat.BLANK.ToString());

        // war threats
        if (AIDiplomacyStats.IsStateGThan(stats.CurrentState, AIRelationsState.WAR)
            && aLord.AIStats.GetHistoryEntries(e => e.recipientID == bLord.factionID
            && e.HasThreat(AIDiplomacySide.GIVE, AIDiplomacyThreat.WAR) && e.turn + AIConstants.Diplomacy.threatWarTurnCount > WorldTurnManager.turnCounter) == 0)
            threatsPopUp.items.Add(AIDiplomacyThreat.WAR.ToString());

        // Breaking non-aggression is offered only while a non-aggression pact holds.
        if (stats.currentState == AIRelationsState.NONAGGRESION_PACT
            && aLord.AIStats.GetHistoryEntries(e => e.recipientID == bLord.factionID
            && e.HasThreat(AIDiplomacySide.GIVE, AIDiplomacyThreat.BREAK_NONAGGRESION) && e.turn + AIConstants.Diplomacy.threatBreakNonAggresionTurnCount > WorldTurnManager.turnCounter) == 0)
            threatsPopUp.items.Add(AIDiplomacyThreat.BREAK_NONAGGRESION.ToString());

        // Breaking trade is offered only if some turn-based request has a world resource on its
        // give or exchange side.
        if (stats.turnBasedRequests.Any(tb => tb.HasSubjectWithSide(AIDiplomacySide.GIVE, AIDiplomacySubjectType.WORLD_RESOURCE) || tb.HasSubjectWithSide(AIDiplomacySide.EXCHANGE_FOR, AIDiplomacySubjectType.WORLD_RESOURCE))
            && aLord.AIStats.GetHistoryEntries(e => e.recipientID == bLord.factionID
            && e.HasThreat(AIDiplomacySide.GIVE, AIDiplomacyThreat.BREAK_TRADE) && e.turn + AIConstants.Diplomacy.threatBreakTradeTurnCount > WorldTurnManager.turnCounter) == 0)
            threatsPopUp.items.Add(AIDiplomacyThreat.BREAK_TRADE.ToString());

        // Selecting BLANK means no threat is attached by default.
        threatsPopUp.selection = threatsPopUp.items[0];
    }

    public void RefreshProceedButton()
    {
        // The localization key is "dip" followed by the key name, for example "dipGIFT".
        proccedLabel.text = Localization.Localize("dip" + mainKey.ToString());
        threatsPopUp.transform.parent.gameObject.SetActive(mainKey == AIDiplomacyKey.PROPOSE || mainKey == AIDiplomacyKey.FORCE);
    }

    /// <summary>
    /// Reads the subject grids of WorldGUI.diplomacy.offers rather than this instance. All unit
    /// buttons on a side are merged into one units subject, and every other button adds its own
    /// subject.
    /// </summary>
    public AIDiplomacyRequest GetRequest()
    {
        AIDiplomacyRequest newRequest = new AIDiplomacyRequest();

        List<WorldUnitData> aSideUnits = new List<WorldUnitData>();
        List<WorldUnitData> bSideUnits = new List<WorldUnitData>();

        foreach (Transform t in WorldGUI.diplomacy.offers.aSideSubjects.transform)
        {
            DiplomacySubjectButton btn = t.GetComponent<DiplomacySubjectButton>();

            if (btn.type == AIDiplomacySubjectType.UNIT) aSideUnits.Add((btn.action as DiplomacyUnitsAction).unit);
            else newRequest.AddToBody(AIDiplomacySide.GIVE, btn.GetSubject());
        }
        if (aSideUnits.Count > 0) newRequest.AddToBody(AIDiplomacySide.GIVE, AIDiplomacyRequestMaker.GetUnits(aSideUnits));

        foreach (Transform t in WorldGUI.diplomacy.offers.bSideSubjects.transform)
        {
            DiplomacySubjectButton btn = t.GetComponent<DiplomacySubjectButton>();

            if (btn.type == AIDiplomacySubjectType.UNIT) bSideUnits.Add((btn.action as DiplomacyUnitsAction).unit);
            else newRequest.AddToBody(AIDiplomacySide.EXCHANGE_FOR, btn.GetSubject());
        }
        if (bSideUnits.Count > 0) newRequest.AddToBody(AIDiplomacySide.EXCHANGE_FOR, AIDiplomacyRequestMaker.GetUnits(bSideUnits));

        // The popup text is parsed back into the threat enum; "BLANK" matches
        // AIDiplomacyThreat.BLANK.ToString(), so no threat is added for it.
        if (threatsPopUp.selection != "BLANK") newRequest.AddToBody(AIDiplomacySide.BECAUSE,
            AIDiplomacyRequestMaker.GetThreat((AIDiplomacyThreat)Enum.Parse(typeof(AIDiplomacyThreat), threatsPopUp.selection)));

        bool haveASide = newRequest.HasSide(AIDiplomacySide.GIVE);
        bool haveBSide = newRequest.HasSide(AIDiplomacySide.EXCHANGE_FOR);
        bool haveCSide = newRequest.HasSide(AIDiplomacySide.BECAUSE);

        // Give, exchange and threat all present gives FORCE, while give plus exchange gives
        // PROPOSE and give alone gives GIFT. Every other combination, such as exchange only, a
        // threat without give, or nothing at all, gives ASKFOR. For example, gold for a world
        // resource with a war threat is FORCE, and the same offer without the threat is PROPOSE.
        if (haveASide && haveBSide && haveCSide) mainKey = AIDiplomacyKey.FORCE;
        else if (haveASide && haveBSide) mainKey = AIDiplomacyKey.PROPOSE;
        else if (haveASide) mainKey = AIDiplomacyKey.GIFT;
        else mainKey = AIDiplomacyKey.ASKFOR;

        newRequest.mainKey = mainKey;

        // GetRequest therefore also changes mainKey and the UI, even when it is called only for
        // valuation.
        RefreshProceedButton();

        newRequest.OrganizeSubjects();

        return newRequest;
    }

    /// <summary>
    /// Collapses and clears the offer but keeps aLord, bLord and the popup contents.
    /// </summary>
    public override void Hide()
    {
        AllActions.Where(a => a.Expanded).ToList().ForEach(a => a.OnExpand(false));

        Utils.DestroyChildrenImmidiate(aSideSubjects.transform);
        Utils.DestroyChildrenImmidiate(bSideSubjects.transform);

        this.gameObject.SetActive(false);
    }

    void OnGUI()
    {
        if (WorldGlobal.devMode)
        {
            if (GUILayout.Button("Refresh Sender Details"))
            {
                AIDiplomacyRequest r = GetRequest();
                r.sender = aLord;
                r.recipient = bLord;

                string subjectABody, subjectBBody, casusBelli = string.Empty;

                // Each side line shows a total, which also fills the body text through out,
                // followed in parentheses by two more valuations that differ by their boolean
                // flags, joined by "-".
                devString = "ASide: " + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, r, r.sender, out subjectABody) +
                    " (" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, r, r.sender, true) +
                    "-" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, r, r.sender, false, true) +
                    ")\nBSide: " + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, r, r.sender, out subjectBBody) +
                    " (" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, r, r.sender, true) +
                    "-" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, r, r.sender, false, true);

                // casusBelli stays empty when the request carries no threat.
                if (r.HasSide(AIDiplomacySide.BECAUSE)) AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.BECAUSE, r, r.sender, out casusBelli);

                devString += ")\n\n" + subjectABody + "\n\n" + subjectBBody + "\n" + casusBelli;
            }

            // Same report as above, but with every value computed for the recipient instead of the
            // sender.
            if (GUILayout.Button("Refresh Recipient Details"))
            {
                AIDiplomacyRequest r = GetRequest();
                r.sender = aLord;
                r.recipient = bLord;

                string subjectABody, subjectBBody, casusBelli = string.Empty;

                devString = "ASide: " + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, r, r.recipient, out subjectABody) +
                    " (" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, r, r.recipient, true) +
                    "-" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, r, r.recipient, false, true) +
                    ")\nBSide: " + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, r, r.recipient, out subjectBBody) +
                    " (" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, r, r.recipient, true) +
                    "-" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, r, r.recipient, false, true);

                if (r.HasSide(AIDiplomacySide.BECAUSE)) AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.BECAUSE, r, r.recipient, out casusBelli);

                devString += ")\n\n" + subjectABody + "\n\n" + subjectBBody + "\n" + casusBelli;
            }

            GUILayout.Label(devString);
        }
    }
}
