/*
 * Sends a save only when the send-game popup accepts its input: SendSave runs first, then the
 * loader action is queued ahead of the send call.
 */
using UnityEngine;

public class PBEMSendGameButton : MonoBehaviour
{
    private void OnClick()
    {
        if (MainGUI.me.pbemSendGamePopup.CheckInput())
        {
            MainGUI.me.pbemSendGamePopup.SendSave();
            UnityPBEMClient.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOADER);
            UnityPBEMClient.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_SEND_SAVE_NEW);
        }
    }
}
