/*
 * Builds new-game parameters from the lord and plane choosers for hot-seat, single-player or PBEM
 * games, and acts as the listener for the UnityPBEMClient singleton's server callbacks.
 * ShowFirstTime registers this panel, so no callback arrives before it runs. Each handled callback
 * turns a server response into actions queued on the client. The connection chain runs connect,
 * then login to server, then auto-login of the player, and WaitForFullReconectEnd spins until that
 * last step delivers player info. Failures hide the loader and queue an error popup whose two
 * action pairs show the loader again and reconnect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Primary multiplayer game where many human players played on one computer (iPad/PC)
/// </summary>
public class HotSeatPanel : MainGUITopMenuPanel, UnityPBEMClientListener
{
    /// <summary>
    /// When true, PrepareGameParams builds a PBEM game and keeps the slot order as shown instead of
    /// moving human players first.
    /// </summary>
    public static bool pbem = false;
    /// <summary>
    /// Only read in PBEM mode: when true, the existing MainGlobal.gameParams is kept and only its
    /// planes and players are replaced, so gameParams must already exist.
    /// </summary>
    public static bool pbemAddAvatarOnly = false;

    /// <summary>
    /// Set by the coroutine and released by AutoLoginPlayerToGameServerCallback; it is the only
    /// state shared between the two.
    /// </summary>
    private bool waitForLoginToServerEnd = false;

    public override void ShowFirstTime()
    {
        Singleton<UnityPBEMClient>.Me.RegisterCallbacks(this);
    }

    /// <summary>
    /// Collects each chooser slot's lord parameters into a list and stores a new or updated
    /// NewGameParams in MainGlobal.gameParams. With avoidFreeAndDisabled, PBEM-free and disabled
    /// slots are left out entirely. Otherwise free slots are kept and flagged.
    /// </summary>
    public void PrepareGameParams(bool avoidFreeAndDisabled)
    {
        // Read neessary lord and plane params
        List<NewPlaneParams> planesParams = MainGUI.me.planesChooser.GetPlanesParams();
        List<NewSorcererLordParams> sorcererLordsParams = new List<NewSorcererLordParams>();
        int playerLords = 0;
        foreach (LordsChooserSlot slot in MainGUI.me.lordsChooserPanel.slots)
        {
            if (avoidFreeAndDisabled && (slot.state == LordsChooserSlotState.PBEM_FREE || slot.state == LordsChooserSlotState.DISABLED))
                continue;

            // Writes onto the slot's own lordParams object, so the flag stays on the chooser slot
            // after this call.
            slot.lordParams.freeSlot = slot.state == LordsChooserSlotState.PBEM_FREE;
            if (slot.lordParams.controledByPlayer)
                playerLords++;

            sorcererLordsParams.Add(slot.lordParams);
        }

        // Put Human players on top of the list (order is required for Hot Seat)
        if (!pbem)
            sorcererLordsParams = sorcererLordsParams.OrderByDescending(s => s.controledByPlayer).ToList();

        // Create game params
        if (pbem)
        {
            if (!pbemAddAvatarOnly)
                MainGlobal.gameParams = new NewGameParams(GameType.PBEM, planesParams, sorcererLordsParams);

            MainGlobal.gameParams.planes = planesParams;
            MainGlobal.gameParams.players = sorcererLordsParams;
        }
        else
        {
            // Counts only the slots that were kept, so skipped slots never count toward the
            // two-human threshold.
            if (playerLords >= 2)
                StatsAndAchievements.UnlockAchievement("START_HS");
            // A start from the single-player panel (shown while its done button is clicked) makes a single-player game.
            MainGlobal.gameParams = new NewGameParams(MainGUI.me.singlePlayerPanel.gameObject.activeSelf ? GameType.SINGLE : GameType.HOT_SEAT, planesParams, sorcererLordsParams);
        }
    }

    /// <summary>
    /// Resets the flag before waiting, so a true left over from an earlier login cannot end the
    /// wait at once. If the auto-login callback fires before this reset runs, the loop keeps
    /// yielding until a later auto-login succeeds.
    /// </summary>
    public IEnumerator WaitForFullReconectEnd()
    {
        
        waitForLoginToServerEnd = false;

        while (!waitForLoginToServerEnd)
            yield return null;        
    }

    /// <summary>
    /// Failures reported this way are only logged; no UI action is queued.
    /// </summary>
    public void ExceptionCallback(Exception e)
    {
        Debug.Log(e);
    }

    public void ReceiveTimeoutCallback()
    {
    }

    /// <summary>
    /// Writes the message only while UnityPBEMClient.verboseEnabled is set.
    /// </summary>
    public void Verbose(string log)
    {
        if (UnityPBEMClient.verboseEnabled)
            Debug.Log(log);
    }

    /// <summary>
    /// First step of the connection chain: success queues the server login, and any other code
    /// hides the loader and offers a reconnect.
    /// </summary>
    public void ConnectCallback(ZenleNo.GeneralErrorCode err)
    {
        if (err == ZenleNo.GeneralErrorCode.OK)
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_LOGIN_TO_SERVER);
        else
        {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
                "pbem_err_connect_to_server",
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }    

    /// <summary>
    /// Second step: a GeneralResponsePacket with OK moves on to the player auto-login. A packet
    /// with another code reports "pbem_err_login_to_server". Any other response type reports
    /// "pbem_err_connection".
    /// </summary>
    public void LoginToServerCallback(object obj, Type t)
    {
        if (t == typeof(ZenleNo.GeneralResponsePacket))
        {
            var packet = (ZenleNo.GeneralResponsePacket)obj;
            if (packet.MessageCode == ZenleNo.GeneralErrorCode.OK)
            {
                // The session code is stored on the client before the auto-login action is queued.
                Singleton<UnityPBEMClient>.Me.connectionSessionCode = packet.additionalInfo;
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_AUTO_LOGIN_PLAYER_TO_GAME_SERVER);
            }
            else
            {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
                    "pbem_err_login_to_server",
                    UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
                    UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
            }
        }
        else
        {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
                "pbem_err_connection",
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    public void LoginPlayerToGameServerCallback(object data, Type type)
    {
    }

    /// <summary>
    /// Final step: only a FullPlayerInfo counts as success. A GeneralResponsePacket here is treated
    /// as a failure whatever its code.
    /// </summary>
    public void AutoLoginPlayerToGameServerCallback(object obj, Type t)
    {
        if (t == typeof(ZenleNo.FullPlayerInfo))
        {
            Singleton<UnityPBEMClient>.Me.loggedPlayer = (ZenleNo.FullPlayerInfo)obj;
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            // Releases the WaitForFullReconectEnd loop.
            waitForLoginToServerEnd = true;
        }
        else if (t == typeof(ZenleNo.GeneralResponsePacket))
        {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
                "pbem_err_autologin",
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
        else
        {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
                "pbem_err_connection",
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    public void RegisterCallback(object data, Type type)
    {
    }

    public void FillSessionsListCallback(object data, Type type)
    {
    }

    public void FillSessionDetailCallback(object data, Type type)
    {
    }

    /// <summary>
    /// After a new save is uploaded, an OK packet queues creation of the session from the client's
    /// newSessionDetail and the packet's additionalText. Any failure sends the UI back from the
    /// hot-seat screen to the lobby before the error popup.
    /// </summary>
    public void SendNewSaveCallback(object data, Type type)
    {
        if (type == typeof(ZenleNo.GeneralResponsePacket))
        {
            var packet = (ZenleNo.GeneralResponsePacket)data;
            if (packet.MessageCode == ZenleNo.GeneralErrorCode.OK)
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_SEND_NEW_SESSION,
                    Singleton<UnityPBEMClient>.Me.newSessionDetail, packet.additionalText);
            else
            {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_HOT_SEAT);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOBBY);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
                "pbem_err_get_detail",
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
            }
        }
        else
        {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_HOT_SEAT);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOBBY);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
            "pbem_err_get_detail",
            UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
            UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    /// <summary>
    /// The hot-seat screen is closed and the lobby shown whatever the outcome. An error popup is
    /// added only when the response is not an OK packet.
    /// </summary>
    public void SendNewSessionCallback(object data, Type type)
    {
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_SEND_POPUP);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_HOT_SEAT);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOBBY);
        if (type == typeof(ZenleNo.GeneralResponsePacket))
        {
            var packet = (ZenleNo.GeneralResponsePacket)data;
            if (packet.MessageCode != ZenleNo.GeneralErrorCode.OK)
            {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
                "pbem_err_get_detail",
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
            }
        }
        else
        {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
            "pbem_err_get_detail",
            UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
            UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    public void LockSessionCallback(object data, Type type)
    {
    }

    /// <summary>
    /// Same pattern as SendNewSessionCallback: the UI always returns to the lobby, and any non-OK
    /// or non-packet reply adds the error popup.
    /// </summary>
    public void JoinSessionCallback(object data, Type type)
    {
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_HOT_SEAT);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOBBY);
        if (type == typeof(ZenleNo.GeneralResponsePacket))
        {
            var packet = (ZenleNo.GeneralResponsePacket)data;
            if (packet.MessageCode != ZenleNo.GeneralErrorCode.OK)
            {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
                "pbem_err_get_detail",
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
            }
        }
        else
        {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
            "pbem_err_get_detail",
            UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
            UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    /// <summary>
    /// On an OK packet, joins the claimed session with slot info built from MainGlobal.gameParams.
    /// PrepareGameParams must therefore have run before this callback. A non-OK packet reports
    /// "pbem_err_join", and any other type reports "pbem_err_connection".
    /// </summary>
    public void SendJoinSaveCallback(object data, Type type)
    {
        if (type == typeof(ZenleNo.GeneralResponsePacket))
        {
            var packet = (ZenleNo.GeneralResponsePacket)data;
            if (packet.MessageCode == ZenleNo.GeneralErrorCode.OK)
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_JOIN_SESSION,
                    Singleton<UnityPBEMClient>.Me.claimedSession.id, UnityPBEMClient.GetSlotInfo(MainGlobal.gameParams), packet.additionalText);
            else
            {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_HOT_SEAT);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOBBY);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
                "pbem_err_join",
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
                UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
            }
        }
        else
        {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_HOT_SEAT);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOBBY);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP,
            "pbem_err_connection",
            UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER),
            UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    public void UpdateSessionCallback(object data, Type type)
    {
    }

    public void SendUpdateSaveCallback(object data, Type type)
    {
    }

    public void UnLockSessionCallback(object data, Type type)
    {
    }
}
