/*
 * Shows a diplomacy request as two read-only columns of subject buttons, with the other lord's
 * name, icon and frame colour, and an optional threat line. Show reads the request from
 * WorldGUI.diplomacy, picks which lord is on each side, fills the header, then calls ShowRequest.
 * ShowRequest walks each side of the request body: EXCHANGE_FOR subjects go to the b grid, the
 * BECAUSE side drives the threat label, and every other side goes to the a grid. Each entry is
 * cloned from a template by CreateRequestSubjectButton. Hide destroys those clones so the next
 * Show starts empty, and in dev mode OnGUI prints gold valuations of both sides.
 */
using System.Linq;
using UnityEngine;

public class DiplomacyRequestPanel : MonoBehaviour
{
    public UIGrid aSideSubjects;
    public UIGrid bSideSubjects;
    public DiplomacySubjectButton goldTemplate;
    public DiplomacySubjectButton goldTurnTemplate;
    public DiplomacySubjectButton manaTemplate;
    public DiplomacySubjectButton manaTurnTemplate;
    public DiplomacySubjectButton worldResTemplate;
    public DiplomacySubjectButton worldResTurnTemplate;
    public DiplomacySubjectButton simpleTemplate;
    public WorldSorcererLord aLord;
    public WorldSorcererLord bLord;
    public UISprite bIcon;
    public UISprite bFrame;
    public UILabel bSidePlayerNameLabel;
    public UILabel threatLabel;
    private string devString = string.Empty;

    public void Show(AIDiplomacyRequest request)
    {
        gameObject.SetActive(true);
        // The a side is the viewing player: the faction whose turn it is if a player controls it,
        // otherwise the current player faction.
        aLord = WorldTurnManager.currentFaction.isControledByPlayer ? WorldTurnManager.currentFaction as WorldSorcererLord : WorldGlobal.currentPlayerFaction;
        // The b side is whichever party is not aLord, so if aLord is the sender the recipient is
        // used, and in every other case the sender is used.
        bLord = WorldGUI.diplomacy.request.sender == aLord ? WorldGUI.diplomacy.request.recipient : WorldGUI.diplomacy.request.sender;
        bSidePlayerNameLabel.text = bLord.Name;
        IconsManager.SetIcon(bLord.template, bIcon);
        bFrame.color = bLord.factionColor;
        ShowRequest();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        // The clones are destroyed at once rather than at frame end, so a Show right after Hide
        // does not fill grids that still hold the old buttons.
        Utils.DestroyChildrenImmidiate(aSideSubjects.transform);
        Utils.DestroyChildrenImmidiate(bSideSubjects.transform);
    }

    private void ShowRequest()
    {
        var request = WorldGUI.diplomacy.request;
        // This becomes the name of each created button. Starting at 10 gives the first 90 names
        // two digits, so their text order matches numeric order. It goes up once per subject, not
        // once per button, so buttons made from one subject share a name.
        var i = 10;

        foreach (var side in request.requestBody)
        {
            Transform parent = null;
            // BECAUSE carries the threat behind the request, not tradable subjects, so it is shown
            // separately after the loop.
            if (side.Key == AIDiplomacySide.BECAUSE)
                continue;
            if (side.Key == AIDiplomacySide.EXCHANGE_FOR)
                parent = bSideSubjects.transform;
            else
                parent = aSideSubjects.transform;

            // Sorting by subject type groups entries of the same kind together in enum order,
            // whatever order they were added in.
            foreach (var subs in side.Value.OrderBy(subs => subs.subject))
            {
                DiplomacySubjectButton created = null;
                switch (subs.subject)
                {
                    #region Gold & Mana

                    case AIDiplomacySubjectType.MAIN_RESOURCE:
                        {
                            if (subs.TurnBased)
                            {
                                // Index 0 holds gold and index 2 holds mana. One subject can carry
                                // both, giving two buttons, and created then refers to the mana
                                // button.
                                if (subs.intValues[0] > 0) //Gold
                                {
                                    created = CreateRequestSubjectButton(goldTurnTemplate, Localization.Localize("dipSubGoldT"), parent, i);
                                    created.transform.FindChild("Input0").FindChild("Label").GetComponent<UILabel>().text = subs.intValues[0].ToString();
                                    created.transform.FindChild("Input1").FindChild("Label").GetComponent<UILabel>().text = subs.turnCount.ToString();
                                }
                                // The turn-based templates have a second input that shows the turn
                                // count next to the per-turn amount.
                                if (subs.intValues[2] > 0) //Mana
                                {
                                    created = CreateRequestSubjectButton(manaTurnTemplate, Localization.Localize("dipSubManaT"), parent, i);
                                    created.transform.FindChild("Input0").FindChild("Label").GetComponent<UILabel>().text = subs.intValues[2].ToString();
                                    created.transform.FindChild("Input1").FindChild("Label").GetComponent<UILabel>().text = subs.turnCount.ToString();
                                }
                            }
                            else
                            {

                                if (subs.intValues[0] > 0)
                                {
                                    created = CreateRequestSubjectButton(goldTemplate, Localization.Localize("dipSubGoldQ"), parent, i);
                                    created.transform.FindChild("Input0").FindChild("Label").GetComponent<UILabel>().text = subs.intValues[0].ToString();
                                }
                                if (subs.intValues[2] > 0)
                                {
                                    created = CreateRequestSubjectButton(manaTemplate, Localization.Localize("dipSubManaQ"), parent, i);
                                    created.transform.FindChild("Input0").FindChild("Label").GetComponent<UILabel>().text = subs.intValues[2].ToString();
                                }
                            }

                            // Turning off the input colliders makes the shown amounts read-only.
                            // Input1 exists only on the turn-based templates, so its lookup is
                            // null-checked.
                            if (created != null)
                            {
                                created.transform.FindChild("Input0").GetComponent<Collider>().enabled = false;
                                var createdCollider = created.transform.FindChild("Input1");
                                if (createdCollider != null)
                                {
                                    createdCollider.GetComponent<Collider>().enabled = false;
                                }
                            }
                        }
                        break;

                    #endregion Gold & Mana

                    #region World Resources

                    case AIDiplomacySubjectType.WORLD_RESOURCE:
                        {
                            // One button is made per resource. Its label key is "resource"
                            // followed by the resource's enum name.
                            foreach (WorldTileResources item in subs.worldResources)
                            {
                                if (subs.TurnBased)
                                {
                                    created = CreateRequestSubjectButton(worldResTurnTemplate, Localization.Localize("resource" + item.ToString()), parent, i);
                                    created.transform.FindChild("Input1").FindChild("Label").GetComponent<UILabel>().text = subs.turnCount.ToString();
                                    // The turn count is fixed by the request, so its input is made
                                    // non-interactive as well.
                                    created.transform.FindChild("Input1").GetComponent<Collider>().enabled = false;
                                }
                                else
                                {
                                    created = CreateRequestSubjectButton(worldResTemplate, Localization.Localize("resource" + item.ToString()), parent, i);
                                }
                            }
                        }
                        break;

                    #endregion World Resources

                    //Single use subject panels
                    default:
                        // All remaining subject types use the label-only simple template. The text
                        // is a localized prefix followed by the detail. A CITY subject with no
                        // feature shows nothing.
                        if (subs.subject == AIDiplomacySubjectType.CITY)
                            if (subs.feature != null)
                                CreateRequestSubjectButton(simpleTemplate, Localization.Localize("dipSubCity") + " " + ((WFCity)subs.feature).name, parent, i);
                        // Items, lords and units get one button each. An empty list makes no
                        // button.
                        if (subs.subject == AIDiplomacySubjectType.ITEMS)
                            if (subs.items.Count > 0)
                                foreach (var item in subs.items)
                                    CreateRequestSubjectButton(simpleTemplate, Localization.Localize("dipSubItem") + " " + Localization.Localize(item.itemName), parent, i);
                        if (subs.subject == AIDiplomacySubjectType.INFO)
                            if (subs.lords.Count > 0)
                                foreach (var lord in subs.lords)
                                    CreateRequestSubjectButton(simpleTemplate, Localization.Localize("dipSubLord") + " " + lord.Name, parent, i);
                        // A map subject makes a single button with the tile count, so 12 tiles
                        // shows the localized prefix followed by 12.
                        if (subs.subject == AIDiplomacySubjectType.MAP)
                            if (subs.tiles.Count > 0)
                                CreateRequestSubjectButton(simpleTemplate, Localization.Localize("dipSubTiles") + " " + subs.tiles.Count, parent, i);
                        if (subs.subject == AIDiplomacySubjectType.UNIT)
                            if (subs.units.Count > 0)
                                foreach (var unit in subs.units)
                                    CreateRequestSubjectButton(simpleTemplate, Localization.Localize("dipSubUnit") + " " + Localization.Localize("unit_" + unit.id.ToString()), parent, i);
                        // Spell ids are looked up in the strategic dictionary first, then the
                        // tactical one. An id found in neither leaves the name empty before it is
                        // localized.
                        if (subs.subject == AIDiplomacySubjectType.SPELL)
                            if (subs.intValues.Count > 0)
                                foreach (var spell in subs.intValues)
                                {
                                    string spellName = string.Empty;
                                    if (SpellManager.strategicSpellDictionary.ContainsKey(spell))
                                        spellName = SpellManager.strategicSpellDictionary[spell].spellName;
                                    else if (SpellManager.tacticalSpellDictionary.ContainsKey(spell))
                                        spellName = SpellManager.tacticalSpellDictionary[spell].spellName;

                                    CreateRequestSubjectButton(simpleTemplate, Localization.Localize("dipSubSpell") + " " + Localization.Localize(spellName), parent, i);
                                }
                        // State changes need no collection check and always produce one button,
                        // labelled by the localized enum name.
                        if (subs.subject == AIDiplomacySubjectType.STATE_CHANGE)
                            CreateRequestSubjectButton(simpleTemplate, Localization.Localize(subs.stateChange.ToString()), parent, i);
                        break;
                }

                i++;
            }
        }
        // Reposition is called once after all children are added, so the grids lay out the full
        // set of buttons.
        aSideSubjects.Reposition();
        bSideSubjects.Reposition();

        // The threat comes from the first BECAUSE entry. If the side exists but is empty, BLANK is
        // localized instead. The label's parent is toggled so the whole threat container appears
        // or hides.
        if (request.HasSide(AIDiplomacySide.BECAUSE))
        {
            var threat = AIDiplomacyThreat.BLANK;
            if (request.requestBody[AIDiplomacySide.BECAUSE].Count > 0)
                threat = request.requestBody[AIDiplomacySide.BECAUSE].ElementAt(0).threat;
            threatLabel.transform.parent.gameObject.SetActive(true);
            threatLabel.text = Localization.Localize(threat.ToString());
        }
        else
        {
            threatLabel.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clones a template under the given grid and names it with i. Setting transform.parent keeps
    /// world position and scale, so local position and scale are reset to place the clone at the
    /// grid origin at unit size until Reposition moves it. Its caption goes on the child named
    /// "label", unlike the "Label" children inside the inputs.
    /// </summary>
    private DiplomacySubjectButton CreateRequestSubjectButton(DiplomacySubjectButton template, string labelText, Transform parent, int i)
    {
        var created = GameObject.Instantiate(template);
        created.name = i.ToString();
        created.transform.parent = parent.transform;
        created.transform.localPosition = Vector3.zero;
        created.transform.localScale = Vector3.one;
        created.transform.FindChild("label").GetComponent<UILabel>().text = labelText;

        return created;
    }

    /// <summary>
    /// Immediate-mode debug overlay drawn only when dev mode is on. devString keeps the last
    /// result, so the text stays visible on later frames until a button is pressed again.
    /// </summary>
    void OnGUI()
    {
        if (WorldGlobal.devMode)
        {
            var request = WorldGUI.diplomacy.request;

            if (GUILayout.Button("Refresh Sender Details"))
            {
                string extraInfo = string.Empty;
                string bside = string.Empty;
                string dside = string.Empty;

                // For GIVE and then EXCHANGE_FOR, valued from the sender's side, this shows the
                // total value followed by two other GetSubjectsGoldValue variants in parentheses
                // as "(x-y)". The out strings with the per-side detail are appended afterwards.
                devString = "ASide: " +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.sender, out bside) + " (" +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.sender, true) + "-" +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.sender, false, true) + ")" +
                            "\nBSide: " +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.sender, out dside) + " (" +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.sender, true) + "-" +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.sender, false, true);

                // For BECAUSE only the detail text is kept; the returned value is discarded.
                if (request.HasSide(AIDiplomacySide.BECAUSE))
                    AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.BECAUSE, request, request.sender, out extraInfo);

                devString += ")" +
                             "\n\n" + bside +
                             "\n\n" + dside +
                             "\n" + extraInfo;
            }

            if (GUILayout.Button("Refresh Recipient Details"))
            {
                string extraInfo = string.Empty;
                string bside = string.Empty;
                string dside = string.Empty;

                // Same layout as the sender report, but valued from the recipient's side.
                devString = "ASide: " +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.recipient, out bside) + " (" +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.recipient, true) + "-" +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.recipient, false, true) + ")" +
                            "\nBSide: " +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.recipient, out dside) + " (" +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.recipient, true) + "-" +
                            AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.recipient, false, true);

                if (request.HasSide(AIDiplomacySide.BECAUSE))
                    AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.BECAUSE, request, request.recipient, out extraInfo);

                devString += ")" +
                             "\n\n" + bside +
                             "\n\n" + dside +
                             "\n" + extraInfo;
            }

            // This is empty until one of the buttons has been pressed.
            GUILayout.Label(devString);
        }
    }
}
