/*
 * Hosts the diplomacy window. Show opens the offers tab for the current player, while Show with a
 * request hides the tabs and opens the matching answer panel. A pending request blocks the buttons
 * through RequestMode. CloseWindow hides every sub-panel and deactivates the window.
 */
using UnityEngine;
using System.Collections;

public class DiplomacyMainPanel : GenericGUIWindow 
{
    public DiplomacyOffersPanel offers;
    public DiplomacyTreatiesPanel treaties;
    public DiplomacyRelationsPanel relations;

    public DiplomacyRequestPanel requestPanel;
    public DiplomacyRequestWarPanel requestWar;

    public WorldSorcererLord owner;

    public GameObject tabs;

    public override void CloseWindow()
    {
        base.CloseWindow();
        offers.Hide();
        treaties.Hide();
        relations.Hide();
        requestPanel.Hide();
        requestWar.Hide();
        gameObject.SetActive(false);
    }

    public void Show()
    {
        // Clearing request leaves RequestMode false, so the offer buttons respond again.
        request = null;
        owner = WorldGlobal.currentPlayerFaction;
        WorldGlobal.gui.activeGUIWindow.Add(this);
        gameObject.SetActive(true);
        tabs.SetActive(true);
        offers.Show(WorldGlobal.currentPlayerFaction);
        treaties.Hide();
        relations.Hide();
        yesNoClicked = false;
    }

    public bool yesNoClicked;
    public bool clickedYes;
    public AIDiplomacyRequest request;

    public bool RequestMode
    {
        get 
        {
            return request != null;
        }
    }
    public void Show(AIDiplomacyRequest request)
    {
        this.request = request;
        owner = WorldGlobal.currentPlayerFaction;
        WorldGlobal.gui.activeGUIWindow.Add(this);
        gameObject.SetActive(true);
        tabs.SetActive(false);
        // The answer is a click, and a turn's start holds the mouse off (only the random events
        // turned it on): it is turned on, as for a simple window.
        WorldGlobal.mouseInput.AllowInput = true;

        // An answerable request naming a second party goes to the war panel, and so does every
        // unanswerable one; only an answerable request without a second party uses the plain
        // request panel.
        if (request.Answerable)
        {
            if (request.other != null)
            {
                requestWar.Show(request);
            }
            else
            {
                requestPanel.Show(request);
            }
        }
        else
        {
            requestWar.Show(request);
        }

        yesNoClicked = false;
    }

    /// <summary>
    /// Coroutine that yields one frame at a time until yesNoClicked becomes true; both Show methods
    /// reset the flag first.
    /// </summary>
    public System.Collections.IEnumerator WaitForYesNoButton()
    {
        while (yesNoClicked == false)
        {
            yield return null;
        }
    }
}
