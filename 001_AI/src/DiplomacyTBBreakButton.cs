/*
 * Button ending an active turn-based treaty, then refreshing the treaties tab.
 */
using UnityEngine;

public class DiplomacyTBBreakButton : MonoBehaviour 
{
    public AIDiplomacyRequest request;

    void OnClick()
    {
        request.sender.AIStats.diplomacyStats[request.recipient].EndTurnBasedRequest(false, true, request, WorldGlobal.currentPlayerFaction);
        WorldGUI.diplomacy.treaties.ResetTab();
    }
}
