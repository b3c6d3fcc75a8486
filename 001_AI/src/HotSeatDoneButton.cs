/*
 * Start-game button for the hot seat setup screen. Update checks every frame whether the setup is
 * complete, stores the result in a flag and colors the label to match. OnClick acts only while
 * that flag is set, and OnTooltip names what is still missing. In PBEM mode a click saves the game
 * into the PBEM client's memory stream and queues it for sending; otherwise it starts a local new
 * game.
 */
using System.Collections;
using UnityEngine;
using System.IO;

public class HotSeatDoneButton : MainGUITopMenuButton
{
    /// <summary>
    /// True only while the last Update found every required setting in place.
    /// </summary>
    bool goddamnedPlayerCanClickAndNoOneCanStopHim = false;
    UILabel label;

    void Start()
    {
        goddamnedPlayerCanClickAndNoOneCanStopHim = false;
        label = transform.FindChild("Label").GetComponent<UILabel>();
        label.color = MainGUI.me.hotSeatPanel.inactiveButtonColor;
    }
    void OnDisable()
    {
        // A re-enabled button starts inactive and gray until the next Update checks again.
        Start();
    }

    void Update()
    {
        // PBEM rules: planes chosen, PlayerSelectedWithId() equal to 1 and, except in avatar-only
        // mode, SlotsFree not zero.
        if (HotSeatPanel.pbem)
        {
            if (!HotSeatPanel.pbemAddAvatarOnly)
            {
                if (MainGUI.me.planesChooser.SelectedPlanes.Count <= 0 ||
                    MainGUI.me.lordsChooserPanel.PlayerSelectedWithId() != 1 ||
                    MainGUI.me.lordsChooserPanel.SlotsFree == 0)
                {
                    goddamnedPlayerCanClickAndNoOneCanStopHim = false;
                    label.color = MainGUI.me.hotSeatPanel.inactiveButtonColor;
                    return;
                }
            }
            else
            {
                if (MainGUI.me.planesChooser.SelectedPlanes.Count <= 0 ||
                    MainGUI.me.lordsChooserPanel.PlayerSelectedWithId() != 1)
                {
                    goddamnedPlayerCanClickAndNoOneCanStopHim = false;
                    label.color = MainGUI.me.hotSeatPanel.inactiveButtonColor;
                    return;
                }
            }
        }
        else
        {
            // Local rules: planes chosen, every panel visited, at least two active slots, at least
            // one player and distinct colors.
            if (MainGUI.me.planesChooser.SelectedPlanes.Count <= 0 ||
                !MainGUI.me.hotSeatPanel.AllPanelsVisited ||
                MainGUI.me.lordsChooserPanel.SlotsActive < 2 ||
                 MainGUI.me.lordsChooserPanel.PlayerSelected < 1 ||
                !MainGUI.me.lordsChooserPanel.ColorsDistinct)
            {
                goddamnedPlayerCanClickAndNoOneCanStopHim = false;
                label.color = MainGUI.me.hotSeatPanel.inactiveButtonColor;
                return;
            }
        }
        goddamnedPlayerCanClickAndNoOneCanStopHim = true;
        label.color = MainGUI.me.hotSeatPanel.activeButtonColor;
    }

    void OnClick()
    {
        if (goddamnedPlayerCanClickAndNoOneCanStopHim == true)
        {
            StartCoroutine(OnClickCoroutine());
        }
    }

    IEnumerator OnClickCoroutine()
    {
        bool allReady = false;
        if (HotSeatPanel.pbem)
        {
            // Game params are prepared with false here and with true on the local path below.
            MainGUI.me.hotSeatPanel.PrepareGameParams(false);

            Singleton<UnityPBEMClient>.Me.memoryStream = new MemoryStream();
            Singleton<SaveLoadManager>.Me.SaveGame(Singleton<UnityPBEMClient>.Me.memoryStream);
            // If the PBEM server does not answer, the client reconnects behind the loader and
            // waits for WaitForFullReconectEnd before anything is sent.
            if (!ZenleNo.PBEMClient.Ping())
            {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_CONNECT);
                yield return StartCoroutine(MainGUI.me.hotSeatPanel.WaitForFullReconectEnd());
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                yield return null;
            }

            // Avatar-only mode sends the save as a join; otherwise the send popup is queued.
            if (HotSeatPanel.pbemAddAvatarOnly)
            {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_SEND_SAVE_JOIN);
            }
            else
            {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_SEND_POPUP);
            }

            // The PBEM path ends here and never starts a local game.
            yield break;
        }
        else
        {
            allReady = true;
        }

        MainGUI.me.hotSeatPanel.PrepareGameParams(true);

        if (allReady)
        {
            MainGUI.me.hotSeatPanel.Hide(false);
            // Started on MainGUI.me rather than on this button, so the coroutine is not tied to
            // this button's object after the panel is hidden.
            MainGUI.me.StartCoroutine(MainGlobal.StartNewGame(Localization.instance.Get("loaderMain")));
        }
    }

    void OnTooltip(bool over)
    {
        // A tooltip appears only while the button is inactive; it names the first unmet local
        // rule, checked in this order, and falls back to the add-player text.
        if (!goddamnedPlayerCanClickAndNoOneCanStopHim)
        {
            if (over)
            {
                if (!MainGUI.me.hotSeatPanel.AllPanelsVisited)
                {
                    UITooltip.ShowText(Localization.Localize("mmSp_VisitOtherPanelsFirst"));
                }
                else if (MainGUI.me.planesChooser.SelectedPlanes.Count <= 0)
                {
                    UITooltip.ShowText(Localization.Localize("mmSp_SelectPlanes"));
                }
                else if (MainGUI.me.lordsChooserPanel.SlotsActive < 2)
                {
                    UITooltip.ShowText(Localization.Localize("mmHs_AddSlots"));
                }
                else if (!MainGUI.me.lordsChooserPanel.ColorsDistinct)
                {
                    UITooltip.ShowText(Localization.Localize("mmHs_ColorsDistinct"));
                }
                else
                {
                    UITooltip.ShowText(Localization.Localize("mmHs_AddPlayer"));
                }
            }
            else
            {
                // An empty text on leave clears the tooltip.
                UITooltip.ShowText("");
            }
        }
    }
}
