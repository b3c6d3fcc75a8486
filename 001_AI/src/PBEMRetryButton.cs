/*
 * Retries the requests stored in the PBEM error popup: it uses the main-menu popup when
 * UnityPBEMClient.mainMenu is set and the world popup otherwise, first enqueues hiding that popup,
 * then enqueues each stored action again in list order.
 */
using UnityEngine;

public class PBEMRetryButton : MonoBehaviour
{
    private void OnClick()
    {
        if (UnityPBEMClient.mainMenu)
        {
            UnityPBEMClient.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_ERROR_POPUP);
            // actions and datas are paired by index, so datas needs an entry for every action; a
            // null entry queues the action without a data argument.
            for (int i = 0; i < MainGUI.me.pbemErrorPopup.actions.Count; i++)
            {
                if (MainGUI.me.pbemErrorPopup.datas[i] != null)
                {
                    UnityPBEMClient.Me.EnqueueAction(MainGUI.me.pbemErrorPopup.actions[i], MainGUI.me.pbemErrorPopup.datas[i]);
                }
                else
                {
                    UnityPBEMClient.Me.EnqueueAction(MainGUI.me.pbemErrorPopup.actions[i]);
                }
            }
        }
        else
        {
            UnityPBEMClient.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_ERROR_POPUP);
            for (int i = 0; i < WorldGUI.me.pbemErrorPopup.actions.Count; i++)
            {
                if (WorldGUI.me.pbemErrorPopup.datas[i] != null)
                {
                    UnityPBEMClient.Me.EnqueueAction(WorldGUI.me.pbemErrorPopup.actions[i], WorldGUI.me.pbemErrorPopup.datas[i]);
                }
                else
                {
                    UnityPBEMClient.Me.EnqueueAction(WorldGUI.me.pbemErrorPopup.actions[i]);
                }
            }
        }
    }
}
