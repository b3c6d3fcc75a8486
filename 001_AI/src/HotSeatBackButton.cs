/*
 * Leaves the hot seat setup: in PBEM mode it queues client actions, otherwise it hides the hot
 * seat panel and shows the main panel. A child named hover is shown while the pointer is over the
 * button.
 */
using UnityEngine;

public class HotSeatBackButton : MonoBehaviour
{
    void OnClick()
    {
        if (HotSeatPanel.pbem)
        {
            // Queued in order: show the loader, hide hot seat, show the lobby, then unlock the
            // session.
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_HOT_SEAT);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOBBY);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_UNLOCK_SESSION);
        }
        else
        {
            MainGUI.me.hotSeatPanel.Hide(false);
            MainGUI.me.mainPanel.Show();
        }
    }

    void OnHover(bool isOver)
    {
        transform.FindChild("hover").GetComponent<UISprite>().enabled = isOver;
    }
    void OnEnable()
    {
        // Enabling always starts with the hover sprite hidden.
        transform.FindChild("hover").GetComponent<UISprite>().enabled = false;
    }
}
