/*
 * One row of the treaties list, showing a request's terms and the other lord from the current
 * player's point of view, with an optional break button. The player label gets EXCHANGE_FOR when
 * the player sent the request and GIVE otherwise, so the two labels always show opposite sides.
 * Whoever is not the current player supplies the other name, icon and frame colour.
 */
using UnityEngine;

public class DiplomacyTBEntry : MonoBehaviour
{
    public AIDiplomacyRequest request;
    public UILabel playerLabel;
    public UILabel otherLabel;
    public UILabel otherNameLabel;
    public DiplomacyTBBreakButton breakButton;
    public UISprite myIcon;
    public UISprite myFrame;
    public UISprite otherIcon;
    public UISprite otherFrame;

    public void Init(AIDiplomacyRequest request, bool breakable)
    {
        this.request = request;
        playerLabel.text = request.GetGUIString(request.sender == WorldGlobal.currentPlayerFaction ? AIDiplomacySide.EXCHANGE_FOR : AIDiplomacySide.GIVE);
        otherLabel.text = request.GetGUIString(request.sender != WorldGlobal.currentPlayerFaction ? AIDiplomacySide.EXCHANGE_FOR : AIDiplomacySide.GIVE);
        otherNameLabel.text = request.sender != WorldGlobal.currentPlayerFaction ? request.sender.Name : request.recipient.Name;
        IconsManager.SetIcon(WorldGlobal.currentPlayerFaction, myIcon);
        IconsManager.SetIcon(request.sender != WorldGlobal.currentPlayerFaction ? request.sender : request.recipient, otherIcon);
        myFrame.color = WorldGlobal.currentPlayerFaction.factionColor;
        otherFrame.color = request.sender != WorldGlobal.currentPlayerFaction ? request.sender.factionColor : request.recipient.factionColor;

        // A breakable entry hands its request to the break button. Otherwise the button is hidden,
        // so it can never act on a stale request.
        if (breakable)
            breakButton.request = request;
        else
            breakButton.gameObject.SetActive(false);
    }
}
