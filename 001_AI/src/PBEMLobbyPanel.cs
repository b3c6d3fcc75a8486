/*
 * Runs the play-by-email lobby screen. On first show it registers itself as the client's listener
 * and queues a loader and a connect call. Each server callback below then queues the next step on
 * the shared UnityPBEMClient action queue instead of acting directly. The chain goes connect,
 * server login (which stores connectionSessionCode), automatic player login (which stores
 * loggedPlayer), then the session list. FillSessions and FillSessionDetail turn the received
 * packets into grid rows, a detail text and a join button mode. Most failures hide the loader and
 * queue an error popup that carries two action pairs, a loader show and a retry call.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;
using ZenleNo;

public class PBEMLobbyPanel : MainGUIGenericPanel, UnityPBEMClientListener {

    public bool publicFilter;
    public bool myGood;
    public bool myWait;
    public bool myCreated;

    /// <summary>
    /// Parent of the session rows. FillSessions and a full Hide destroy all of its children.
    /// </summary>
    public UIGrid sessionsGrid;
    /// <summary>
    /// Cloned once per session. Its local scale is reapplied to each clone after reparenting,
    /// because assigning transform.parent keeps the world transform.
    /// </summary>
    public GameObject sessionEntryTemplate;

    public UILabel sessionDetailLabel;

    /// <summary>
    /// Cleared by the refresh button together with the join button mode.
    /// </summary>
    public PBEMSessionEntry selectedEntry;

    /// <summary>
    /// Its Mode is DISABLED, JOIN or PLAY, set by FillSessionDetail and reset to DISABLED on
    /// refresh.
    /// </summary>
    public PBEMJoinButton joinButton;
    /// <summary>
    /// Visible only for locked sessions, and emptied each time one is shown.
    /// </summary>
    public UIInput joinPasswordInput;

    /// <summary>
    /// Runs on the first display only. The loader is queued before CALL_CONNECT so it is already up
    /// while the connection is made, and ConnectCallback carries the chain on from there.
    /// </summary>
    protected override void ShowFirstTime() {
        base.ShowFirstTime();

        Singleton<UnityPBEMClient>.Me.RegisterCallbacks(this);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOADER);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_CONNECT);
    }

    /// <summary>
    /// Runs on every show. It sets mainMenu so PBEMLoginButton routes clicks to the MainGUI popup,
    /// and registers this panel as listener again.
    /// </summary>
    protected override void ShowAlways() {
        base.ShowAlways();
        UnityPBEMClient.mainMenu = true;
        Singleton<UnityPBEMClient>.Me.RegisterCallbacks(this);
    }

    public override void Hide(bool switchPanel) {
        base.Hide(switchPanel);
        // Only a real close (switchPanel false) disconnects and clears the rows. Switching to
        // another panel keeps the connection and the list.
        if (!switchPanel) {
            PBEMClient.Disconnect();
            Utils.DestroyChildrenImmidiate(sessionsGrid.transform);
        }
    }

    /// <summary>
    /// A null list only clears the grid. Otherwise the rows are rebuilt from scratch, one per entry
    /// in list.sessions.
    /// </summary>
    public void FillSessions(SessionListResponse list) {
        if (list == null) {
            Utils.DestroyChildrenImmidiate(sessionsGrid.transform);
            return;
        }

        // Row names count up from 10000: the first three rows are named 10000, 10001 and 10002.
        // With equal-length names, an ordering by name matches list order.
        var entryNumber = 10000;

        Utils.DestroyChildrenImmidiate(sessionsGrid.transform);
        foreach (var item in list.sessions) {
            var entry = (GameObject)Instantiate(sessionEntryTemplate);
            entry.name = (entryNumber++).ToString();
            var cmp = entry.GetComponent<PBEMSessionEntry>();
            entry.transform.parent = sessionsGrid.transform;
            entry.transform.localPosition = Vector3.zero;
            entry.transform.localScale = sessionEntryTemplate.transform.localScale;

            cmp.Init(item);
        }
        // Lays out all new children once, after the loop has added them.
        sessionsGrid.Reposition();
    }

    /// <summary>
    /// A null packet clears the text and disables joining. Otherwise the text gets five lines and
    /// the password field and join button are set from the session's lock flag and state.
    /// </summary>
    public void FillSessionDetail(SessionInfoPacket desc) {
        if (desc == null) {
            sessionDetailLabel.text = string.Empty;
            joinButton.Mode = PBEMJoinButton.PBEMJoinButtonMode.DISABLED;
        } else {
            // Slots are shown as free, then a single backslash, then total, e.g. "2\4". The
            // current player is shown as "-" when currentPlayerInfo is null. The state text comes
            // from a key built by appending the state name to "pbem_details_state_".
            sessionDetailLabel.text =
                Localization.Localize("pbem_details_name") + desc.sessionDetail.name + "\n" +
                Localization.Localize("pbem_details_slots") + desc.sessionDetail.freeSlotCount.ToString() + "\\" + desc.sessionDetail.slotCount.ToString() + "\n" +
                Localization.Localize("pbem_details_creator_name") + desc.sessionDetail.creatorInfo.playerName + "\n" +
                Localization.Localize("pbem_details_current_name") + (desc.sessionDetail.currentPlayerInfo != null ? desc.sessionDetail.currentPlayerInfo.playerName : "-") + "\n" +
                Localization.Localize("pbem_details_state") + Localization.Localize("pbem_details_state_" + desc.sessionDetail.state.ToString());
            if (desc.sessionDetail.isLocked) {
                joinPasswordInput.text = string.Empty;
                joinPasswordInput.gameObject.SetActive(true);
            } else {
                joinPasswordInput.gameObject.SetActive(false);
            }

            // JOIN needs WAIT_FOR_PLAYERS and CanJoin for the logged player. PLAY needs
            // WAIT_FOR_PLAYER and CanPlay. Every other case disables the button. loggedPlayer must
            // already be set by one of the login callbacks.
            if (desc.sessionDetail.State == SessionState.WAIT_FOR_PLAYERS && desc.sessionDetail.CanJoin(Singleton<UnityPBEMClient>.Me.loggedPlayer.id)) {
                joinButton.Mode = PBEMJoinButton.PBEMJoinButtonMode.JOIN;
            } else if (desc.sessionDetail.State == SessionState.WAIT_FOR_PLAYER && desc.sessionDetail.CanPlay(Singleton<UnityPBEMClient>.Me.loggedPlayer.id)) {
                joinButton.Mode = PBEMJoinButton.PBEMJoinButtonMode.PLAY;
            } else {
                joinButton.Mode = PBEMJoinButton.PBEMJoinButtonMode.DISABLED;
            }
        }
    }

    #region UnityPBEMClientListener

    /// <summary>
    /// Prints client log text only while verboseEnabled is set.
    /// </summary>
    public void Verbose(string log) {
        if (UnityPBEMClient.verboseEnabled) {
            Debug.Log(log);
        }
    }

    /// <summary>
    /// Closes the register popup, the login popup and the loader first, so only the error popup
    /// remains, which offers a reconnect.
    /// </summary>
    public void ExceptionCallback(Exception e) {
        Debug.Log(e);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_REGISTER_POPUP);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOGIN_POPUP);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_exception", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
    }

    /// <summary>
    /// A receive timeout hides the loader and offers a reconnect through the error popup.
    /// </summary>
    public void ReceiveTimeoutCallback() {
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_receiveTimeout", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
    }

    /// <summary>
    /// On success the loader stays up and the chain moves on to server login. On failure the loader
    /// is hidden and a reconnect is offered.
    /// </summary>
    public void ConnectCallback(GeneralErrorCode err) {
        if (err == GeneralErrorCode.NO_ERROR) {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_LOGIN_TO_SERVER);
        } else {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_connect_to_server", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    /// <summary>
    /// t is compared against the expected packet types before obj is cast. On success,
    /// additionalInfo is kept on the client as connectionSessionCode before automatic login is
    /// queued. A server-side login error retries CALL_LOGIN_TO_SERVER itself, while an unexpected
    /// packet type retries with a full reconnect.
    /// </summary>
    public void LoginToServerCallback(object obj, Type t) {
        if (t == typeof(GeneralResponsePacket)) {
            var data = (GeneralResponsePacket)obj;
            if (data.MessageCode == GeneralErrorCode.NO_ERROR) {
                Singleton<UnityPBEMClient>.Me.connectionSessionCode = data.additionalInfo;
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_AUTO_LOGIN_PLAYER_TO_GAME_SERVER);
            } else {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_login_to_server", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_LOGIN_TO_SERVER));
            }
        } else {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_connection", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    /// <summary>
    /// Handles the result of a login typed into the popup. Unknown user and wrong password reopen
    /// the login popup and mark the matching field. Any other error packet or an unexpected type
    /// shows an error popup with a reconnect.
    /// </summary>
    public void LoginPlayerToGameServerCallback(object data, Type type) {
        if (type == typeof(FullPlayerInfo)) {
            // The remembered login and password are wiped when the remember box is unchecked,
            // before the popup is hidden.
            if (!MainGUI.me.pbemLoginPopup.rememberLoginCheck) {
                MainGUI.me.pbemLoginPopup.rememberLogin = string.Empty;
                MainGUI.me.pbemLoginPopup.rememberPassword = string.Empty;
            }

            // Stored before the session list is requested, since FillSessionDetail later reads
            // loggedPlayer.id.
            Singleton<UnityPBEMClient>.Me.loggedPlayer = (FullPlayerInfo)data;
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOGIN_POPUP);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_FILL_SESSIONS_LIST);
        } else if (type == typeof(GeneralResponsePacket)) {
            var packet = (GeneralResponsePacket)data;
            if (packet.MessageCode == GeneralErrorCode.USER_DOESNT_EXISTS) {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOGIN_POPUP);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_MARK_LOGIN_DOESNT_EXISTS);
            } else if (packet.MessageCode == GeneralErrorCode.WRONG_PASSWORD) {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOGIN_POPUP);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_MARK_INCORRECT_PASSWORD);
            } else {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_login", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
            }
        } else {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_connection", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    /// <summary>
    /// Unlike the typed login, an unknown user opens the register popup rather than the login
    /// popup. Other error packets retry the automatic login itself instead of reconnecting.
    /// </summary>
    public void AutoLoginPlayerToGameServerCallback(object obj, Type t) {
        if (t == typeof(FullPlayerInfo)) {
            Singleton<UnityPBEMClient>.Me.loggedPlayer = (FullPlayerInfo)obj;
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_FILL_SESSIONS_LIST);
        } else if (t == typeof(GeneralResponsePacket)) {
            var packet = (GeneralResponsePacket)obj;
            if (packet.MessageCode == GeneralErrorCode.USER_DOESNT_EXISTS) {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_REGISTER_POPUP);
            } else {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_autologin", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_AUTO_LOGIN_PLAYER_TO_GAME_SERVER));
            }
        } else {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_connection", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    /// <summary>
    /// On success the register popup closes and the chain goes straight to automatic login.
    /// Duplicate email or login only marks the field and leaves the popup and loader as they are.
    /// Other errors close the popup and offer a reconnect.
    /// </summary>
    public void RegisterCallback(object obj, Type t) {
        if (t == typeof(GeneralResponsePacket)) {
            var data = (GeneralResponsePacket)obj;
            if (data.MessageCode == GeneralErrorCode.NO_ERROR) {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_REGISTER_POPUP);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_AUTO_LOGIN_PLAYER_TO_GAME_SERVER);
            } else if (data.MessageCode == GeneralErrorCode.EMAIL_EXISTS) {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_MARK_REGISTER_EMAIL_EXISTS);
            } else if (data.MessageCode == GeneralErrorCode.USER_EXISTS) {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_MARK_REGISTER_LOGIN_EXISTS);
            } else {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_REGISTER_POPUP);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_register", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
            }
        } else {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_REGISTER_POPUP);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_connection", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    /// <summary>
    /// The list packet is passed unchanged with GUI_FILL_ENTRIES. WRONG_SESSION_ID queues a
    /// reconnect directly, with no popup and the loader still up, which restarts the connect chain.
    /// </summary>
    public void FillSessionsListCallback(object obj, Type t) {
        if (t == typeof(SessionListResponse)) {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_FILL_ENTRIES, obj);
        } else if (t == typeof(GeneralResponsePacket)) {
            var data = (GeneralResponsePacket)obj;
            if (data.MessageCode == GeneralErrorCode.WRONG_SESSION_ID) {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_RECONNECT);
            } else {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_get_session_list", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
            }
        } else {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_get_session_list", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    /// <summary>
    /// Records sessionDetail as claimedSession on the client before queuing the detail display with
    /// the whole packet. Any other packet type, error packets included, shows an error popup.
    /// </summary>
    public void FillSessionDetailCallback(object obj, Type t) {
        if (t == typeof(SessionInfoPacket)) {
            Singleton<UnityPBEMClient>.Me.claimedSession = ((SessionInfoPacket)obj).sessionDetail;
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_FILL_DETAIL, obj);
        } else {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_get_detail", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    /// <summary>
    /// On a SessionInfoPacket, claimedSession is updated and the save named by ftpLink is fetched
    /// with WebRequest. GetResponse blocks the calling thread until the server answers.
    /// </summary>
    public void LockSessionCallback(object data, Type type) {
        if (type == typeof(SessionInfoPacket)) {
            var sessionInfo = (SessionInfoPacket)data;
            Singleton<UnityPBEMClient>.Me.claimedSession = sessionInfo.sessionDetail;
            
            // PLAY (the player's turn) loads the save into the world; JOIN reads only its game
            // parameters for the hot seat panel.
            bool play = sessionInfo.sessionDetail.State == SessionState.WAIT_FOR_PLAYER;
            WebRequest request = WebRequest.Create("ftp://localhost/" + sessionInfo.sessionDetail.ftpLink);
            using (WebResponse response = request.GetResponse()) {
                // The save is copied inside the using block because disposing the response closes
                // the stream; the zip reader needs a stream it can seek in.
                Stream responseStream = new MemoryStream();
                response.GetResponseStream().CopyTo(responseStream);
                responseStream.Position = 0;
                // The second argument is true for JOIN and false for PLAY.
                Singleton<SaveLoadManager>.Me.StartCoroutine(Singleton<SaveLoadManager>.Me.LoadGame(responseStream, !play));
            }
            // StartCoroutine runs LoadGame up to its first yield before returning, so loadBigInfo
            // read here reflects only what that first part has set.
            if (play) {
                // A save sent from the menu holds only the game parameters: the game starts from them.
                if (!Singleton<SaveLoadManager>.Me.loadBigInfo)
                    MainGUI.me.StartCoroutine(MainGlobal.StartNewGame(Localization.instance.Get("loaderMain")));
                // The PLAY path returns without queuing any further GUI action.
                return;
            }

            // These static flags are set before GUI_SHOW_HOT_SEAT is queued, together with a brief
            // hide of the lobby.
            HotSeatPanel.pbem = true;
            HotSeatPanel.pbemAddAvatarOnly = true;
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOBBY_FOR_SEC);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_HOT_SEAT);
        } else if (type == typeof(GeneralResponsePacket)) {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_join_sesion_cant", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        } else {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_join_sesion", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    public void SendNewSessionCallback(object data, Type type) {
    }

    public void SendNewSaveCallback(object data, Type type) {
    }

    public void JoinSessionCallback(object data, Type type) {
    }

    public void SendJoinSaveCallback(object data, Type type) {
    }

    public void UpdateSessionCallback(object data, Type type) {
    }

    public void SendUpdateSaveCallback(object data, Type type) {
        
    }

    /// <summary>
    /// Success only hides the loader. Failure reuses the automatic login error key and retries
    /// automatic login. An unexpected packet type offers a reconnect.
    /// </summary>
    public void UnLockSessionCallback(object data, Type type) {
        if (type == typeof(GeneralResponsePacket)) {
            var packet = (GeneralResponsePacket)data;
            if (packet.MessageCode == GeneralErrorCode.NO_ERROR) {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            } else {
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
                Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_autologin", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_AUTO_LOGIN_PLAYER_TO_GAME_SERVER));
            }
        } else {
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_HIDE_LOADER);
            Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_ERROR_POPUP, "pbem_err_connection", UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER), UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT));
        }
    }

    #endregion
}
