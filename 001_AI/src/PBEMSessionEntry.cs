/*
 * One row of the PBEM lobby list: Init fills it from a session description, and clicks make it the
 * single selected row held in MainGUI.me.pbemLobbyPanel.selectedEntry. Selecting a row queues a
 * loader and a detail request for its session id; clicking the selected row again deselects it and
 * queues clearing the detail view.
 */
using UnityEngine;

public class PBEMSessionEntry : MonoBehaviour
{
    public UILabel sessionName;

    public UILabel sessionCreator;

    public UILabel sessionState;

    public UISprite[] slots;

    public UISprite padlock;

    public UISprite background;

    public ZenleNo.SessionDesc desc;

    public void Init(ZenleNo.SessionDesc desc)
    {
        this.sessionName.text = desc.sessionName;
        this.sessionCreator.text = desc.creatorInfo.playerName;
        this.sessionState.text = Localization.Localize("pbem_ss_" + desc.SessionState);
        // The first slotCount minus freeSlotCount slots show as full and the session's remaining
        // slots as empty; for 4 slots with 1 free, slots 0 to 2 are full and slot 3 empty. Sprites
        // past slotCount are hidden, so slots must hold at least slotCount sprites.
        for (int i = 0; i < desc.slotCount; i++)
        {
            this.slots[i].spriteName = i < desc.slotCount - desc.freeSlotCount ? "slot_full" : "slot_empty";
        }
        for (int i = desc.slotCount; i < this.slots.Length; i++)
        {
            this.slots[i].enabled = false;
        }

        padlock.enabled = desc.isLocked;
        this.desc = desc;
    }

    /// <summary>
    /// The previous row's Deselect sets selectedEntry to null, so this row has to be stored after
    /// that call or it would be cleared as well.
    /// </summary>
    public void Select()
    {
        this.background.spriteName = "table_active";
        if (MainGUI.me.pbemLobbyPanel.selectedEntry != null)
        {
            MainGUI.me.pbemLobbyPanel.selectedEntry.Deselect();
        }
        MainGUI.me.pbemLobbyPanel.selectedEntry = this;
    }

    public void Deselect()
    {
        this.background.spriteName = "table_main_bar";
        MainGUI.me.pbemLobbyPanel.selectedEntry = null;
    }

    private void OnClick()
    {
        if (this == MainGUI.me.pbemLobbyPanel.selectedEntry)
        {
            this.Deselect();
            UnityPBEMClient.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_CLEAR_DETAIL);
        }
        else
        {
            this.Select();
            UnityPBEMClient.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOADER);
            UnityPBEMClient.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_FILL_SESSION_DETAIL, this.desc.sessionId);
        }
    }

    /// <summary>
    /// Hover styling skips the selected row so its active background stays.
    /// </summary>
    private void OnHover(bool over)
    {
        if (this == MainGUI.me.pbemLobbyPanel.selectedEntry)
        {
            return;
        }
        if (over)
        {
            this.background.spriteName = "table_hover";
        }
        else
        {
            this.background.spriteName = "table_main_bar";
        }
    }
}
