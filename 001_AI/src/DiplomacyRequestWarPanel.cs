/*
 * Shows a war dialog for an AI diplomacy request, filling in the sending lord and, when the
 * request names a second lord, that lord too. It shows either yes and no buttons or a single
 * proceed button. Show activates and fills the panel, and Hide only deactivates it. In dev mode,
 * OnGUI adds buttons that rebuild a debug text of gold values for the request's sides, seen from
 * the sender or the recipient, and draws that text every frame.
 */
using UnityEngine;

public class DiplomacyRequestWarPanel : MonoBehaviour
{
    public GameObject bSidePlayerName;
    public GameObject cSidePlayerName;
    public GameObject yesButton;
    public GameObject noButton;
    public GameObject proceedButton;

    /// <summary>
    /// Set by Show from the global diplomacy request. cLord is only reassigned when the request
    /// names another lord, so it can keep a lord from an earlier showing.
    /// </summary>
    public WorldSorcererLord bLord;
    public WorldSorcererLord cLord;

    public UISprite bIcon;
    public UISprite cIcon;

    public UISprite bFrame;
    public UISprite cFrame;

    public UILabel bSidePlayerNameLabel;
    public UILabel cSidePlayerNameLabel;
    public UILabel infoLabel;

    /// <summary>
    /// Debug text built by the dev buttons. It persists between frames, so the label keeps the last
    /// refresh until another button is pressed.
    /// </summary>
    string devString = string.Empty;

    public void Show(AIDiplomacyRequest request)
    {
        gameObject.SetActive(true);

        // A request with another lord is a proposal the player answers with yes or no. Without one
        // the war is forced, so only proceed is shown and the war jingle plays.
        bool bInvolved = (request.other != null);
        cSidePlayerName.transform.parent.gameObject.SetActive(bInvolved);
        yesButton.SetActive(bInvolved);
        noButton.SetActive(bInvolved);
        proceedButton.SetActive(!bInvolved);

        if (!bInvolved)
            MasterAudioPlaylistManager.PlayJingle("War");

        // The eternal-war text takes priority over both the proposal text and the forced text.
        if (request.HasStateChangeWithSide(AIDiplomacySide.GIVE, AIRelationsState.ETERNAL_WAR))
            infoLabel.text = Localization.Localize("dipEternalWarForce");
        else
            infoLabel.text = Localization.Localize(bInvolved ? "dipWarPropose" : "dipWarForce");

        // The lords are read from WorldGUI.diplomacy.request, not from the request argument.
        bLord = WorldGUI.diplomacy.request.sender;
        bSidePlayerNameLabel.text = bLord.Name;

        IconsManager.SetIcon(bLord.template, bIcon);
        bFrame.color = bLord.factionColor;

        if (bInvolved)
        {
            cLord = WorldGUI.diplomacy.request.other;
            cSidePlayerNameLabel.text = cLord.Name;

            IconsManager.SetIcon(cLord.template, cIcon);
            cFrame.color = this.cLord.factionColor;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnGUI()
    {
        if (WorldGlobal.devMode)
        {
            AIDiplomacyRequest request = WorldGUI.diplomacy.request;

            if (GUILayout.Button("Refresh Sender Details"))
            {
                string reason;
                string strWarsOn;
                string strAtWar = string.Empty;
                
                // Each side's line reads "value (first-second)": the value comes from the call
                // with both flags false, and the pair comes from two more calls with one flag set
                // each. The reason text from the first call is appended below.
                devString = "ASide: " + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.sender, out reason, false, false) + " (" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.sender, true, false) + "-" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.sender, false, true) + ")\n" +
                    "BSide: " + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.sender, out strWarsOn, false, false) + " (" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.sender, true, false) + "-" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.sender, false, true) + ")";

                // strAtWar stays empty unless the request has a BECAUSE side. The returned value
                // is discarded and only the out text is kept.
                if(request.HasSide(AIDiplomacySide.BECAUSE))
                    AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.BECAUSE, request, request.sender, out strAtWar, false, false);

                devString = devString + "\n\n" + reason + "\n\n" + strWarsOn + "\n" + strAtWar;
            }

            if (GUILayout.Button("Refresh Recipient Details"))
            {
                string reason;
                string strWarsOn;
                string strAtWar = string.Empty;
                // Same layout as the sender block, valued for the recipient instead.
                devString = "ASide: " + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.recipient, out reason, false, false) + " (" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.recipient, true, false) + "-" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.GIVE, request, request.recipient, false, true) + ")\n" +
                    "BSide: " + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.recipient, out strWarsOn, false, false) + " (" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.recipient, true, false) + "-" + AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.EXCHANGE_FOR, request, request.recipient, false, true) + ")";

                if (request.HasSide(AIDiplomacySide.BECAUSE))
                    AIDiplomacyRequestMaker.GetSubjectsGoldValue(AIDiplomacySide.BECAUSE, request, request.recipient, out strAtWar, false, false);

                devString = devString + "\n\n" + reason + "\n\n" + strWarsOn + "\n" + strAtWar;
            }

            // Draws the last built text, which is empty until a refresh button is pressed.
            GUILayout.Label(devString); 
        }
    }
}
