/*
 * Bridges PBEMClient network requests and the menu and world GUIs through a queue of deferred
 * actions. Callers enqueue an ActionType with its arguments via EnqueueAction, and Update dequeues
 * them one by one. Each UnityPBEMClientAction.Do either drives a MainGUI or WorldGUI panel or
 * issues a PBEMClient request, whose reply goes to the registered listener's callbacks. The
 * requests read shared state such as connectionSessionCode, claimedSession, loggedPlayer and
 * memoryStream, so that state must be set before the matching action runs. RegisterCallbacks must
 * come first, since every request hands listener methods to PBEMClient.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using ZenleNo;
using PBEMClient = ZenleNo.PBEMClient;

public class UnityPBEMClient : Singleton<UnityPBEMClient>, IManager
{
  /// <summary>
  /// GUI_ values drive MainGUI panels, WGUI_ values drive WorldGUI panels, and CALL_ values issue a
  /// PBEMClient request whose reply comes back through the listener.
  /// </summary>
  public enum ActionType
  {
    NONE,
    GUI_SHOW_LOADER,
    GUI_HIDE_LOADER,
    GUI_SHOW_LOGIN_POPUP,
    GUI_HIDE_LOGIN_POPUP,
    GUI_SHOW_REGISTER_POPUP,
    GUI_HIDE_REGISTER_POPUP,
    GUI_SHOW_ERROR_POPUP,
    GUI_HIDE_ERROR_POPUP,
    GUI_SHOW_SEND_POPUP,
    GUI_HIDE_SEND_POPUP,
    GUI_FILL_ENTRIES,
    GUI_CLEAR_ENTRIES,
    GUI_FILL_DETAIL,
    GUI_CLEAR_DETAIL,
    GUI_MARK_REGISTER_EMAIL_EXISTS,
    GUI_MARK_REGISTER_LOGIN_EXISTS,
    GUI_MARK_LOGIN_DOESNT_EXISTS,
    GUI_MARK_INCORRECT_PASSWORD,
    GUI_SHOW_LOBBY,
    GUI_HIDE_LOBBY_FOR_SEC,
    GUI_SHOW_HOT_SEAT,
    GUI_HIDE_HOT_SEAT,
    WGUI_SHOW_LOADER,
    WGUI_HIDE_LOADER,
    WGUI_SHOW_LOGIN_POPUP,
    WGUI_HIDE_LOGIN_POPUP,
    WGUI_SHOW_ERROR_POPUP,
    WGUI_HIDE_ERROR_POPUP,
    WGUI_MARK_LOGIN_DOESNT_EXISTS,
    WGUI_MARK_INCORRECT_PASSWORD,
    CALL_CONNECT,
    CALL_RECONNECT,
    CALL_LOGIN_TO_SERVER,
    CALL_LOGIN_PLAYER_TO_GAME_SERVER,
    CALL_AUTO_LOGIN_PLAYER_TO_GAME_SERVER,
    CALL_REGISTER_PLAYER,
    CALL_FILL_SESSIONS_LIST,
    CALL_FILL_SESSION_DETAIL,
    CALL_SEND_NEW_SESSION,
    CALL_SEND_SAVE_NEW,
    CALL_LOCK_SESSION,
    CALL_JOIN_SESSION,
    CALL_SEND_SAVE_JOIN,
    CALL_UPDATE_SESSION,
    CALL_SEND_SAVE_UPDATE,
    CALL_UNLOCK_SESSION
  }

  /// <summary>
  /// One queued unit of work. Do reads obj by position and casts each item to the type its case
  /// expects, so enqueuers must pass arguments in that order and with those types. A missing item
  /// or a wrong type throws inside Update, not at EnqueueAction.
  /// </summary>
  private class UnityPBEMClientAction
  {
    public object[] obj;
    public ActionType actionType;

    public UnityPBEMClientAction(ActionType actionType, params object[] data)
    {
      // Because of params, a call with no extra arguments yields an empty array, not null.
      obj = data;
      this.actionType = actionType;
    }

    /// <summary>
    /// Types with no case here, such as NONE, do nothing when run.
    /// </summary>
    public void Do()
    {
      switch (actionType)
      {
        case ActionType.GUI_SHOW_LOADER:
          MainGUI.ShowLoader();
          break;

        case ActionType.GUI_HIDE_LOADER:
          MainGUI.HideLoader();
          break;

        case ActionType.GUI_SHOW_ERROR_POPUP:
          Pair<ActionType, object[]>[] errorBack = null;
          // obj[0] is the message and must be present; every later item must be a Pair, as built
          // by GetActionPair. With only the message, errorBack stays null, while (msg, pairA,
          // pairB) gives a two-element array in that order.
          if(obj.Length - 1 > 0)
          {
            errorBack = new Pair<ActionType, object[]>[obj.Length - 1];
            for (int i = 0; i < obj.Length - 1; i++)
              errorBack[i] = (Pair<ActionType, object[]>)obj[i + 1];
          }
          MainGUI.me.pbemErrorPopup.Show((string)obj[0], errorBack);
          break;

        case ActionType.GUI_HIDE_ERROR_POPUP:
          MainGUI.me.pbemErrorPopup.Hide();
          break;

        case ActionType.GUI_SHOW_REGISTER_POPUP:
          MainGUI.me.pbemRegisterPopup.Show();
          break;

        case ActionType.GUI_HIDE_REGISTER_POPUP:
          MainGUI.me.pbemRegisterPopup.Hide();
          break;

        case ActionType.GUI_SHOW_LOGIN_POPUP:
          MainGUI.me.pbemLoginPopup.Show();
          break;

        case ActionType.GUI_HIDE_LOGIN_POPUP:
          MainGUI.me.pbemLoginPopup.Hide();
          break;

        case ActionType.GUI_SHOW_SEND_POPUP:
          MainGUI.me.pbemSendGamePopup.Show();
          break;

        case ActionType.GUI_HIDE_SEND_POPUP:
          MainGUI.me.pbemSendGamePopup.Hide();
          break;

        case ActionType.GUI_MARK_REGISTER_EMAIL_EXISTS:
          MainGUI.me.pbemRegisterPopup.MarkEmail("pbem_register_email_exists");
          break;

        case ActionType.GUI_MARK_REGISTER_LOGIN_EXISTS:
          MainGUI.me.pbemRegisterPopup.MarkLogin("pbem_register_login_exists");
          break;

        case ActionType.GUI_MARK_LOGIN_DOESNT_EXISTS:
          MainGUI.me.pbemLoginPopup.MarkLogin("pbem_login_login_doesnt_exists");
          break;

        case ActionType.GUI_MARK_INCORRECT_PASSWORD:
          MainGUI.me.pbemLoginPopup.MarkPassword("pbem_login_incorrect_password");
          break;

        case ActionType.GUI_FILL_ENTRIES:
          MainGUI.me.pbemLobbyPanel.FillSessions((SessionListResponse)obj[0]);
          break;

        case ActionType.GUI_CLEAR_ENTRIES:
          // Reuses FillSessions with null in place of a response; GUI_CLEAR_DETAIL does the same
          // for the detail view.
          MainGUI.me.pbemLobbyPanel.FillSessions(null);
          break;

        case ActionType.GUI_FILL_DETAIL:
          MainGUI.me.pbemLobbyPanel.FillSessionDetail((SessionInfoPacket)obj[0]);
          break;

        case ActionType.GUI_CLEAR_DETAIL:
          MainGUI.me.pbemLobbyPanel.FillSessionDetail(null);
          break;

        case ActionType.GUI_SHOW_LOBBY:
          MainGUI.me.pbemPanel.Show();
          break;

        case ActionType.GUI_HIDE_LOBBY_FOR_SEC:
          MainGUI.me.pbemPanel.Hide(true);
          break;

        case ActionType.GUI_SHOW_HOT_SEAT:
          MainGUI.me.hotSeatPanel.Show();
          break;

        case ActionType.GUI_HIDE_HOT_SEAT:
          MainGUI.me.hotSeatPanel.Hide(false);
          break;

        case ActionType.WGUI_SHOW_LOADER:
          WorldGUI.ShowLoader();
          break;

        case ActionType.WGUI_HIDE_LOADER:
          WorldGUI.HideLoader();
          break;

        case ActionType.WGUI_SHOW_ERROR_POPUP:
          // Same unpacking as the MainGUI error popup, shown on WorldGUI instead.
          Pair<ActionType, object[]>[] errorBack1 = null;
          if(obj.Length - 1 > 0)
          {
            errorBack1 = new Pair<ActionType, object[]>[obj.Length - 1];
            for (int i = 0; i < obj.Length - 1; i++)
              errorBack1[i] = (Pair<ActionType, object[]>)obj[i + 1];
          }
          WorldGUI.me.pbemErrorPopup.Show((string)obj[0], errorBack1);
          break;

        case ActionType.WGUI_HIDE_ERROR_POPUP:
          WorldGUI.me.pbemErrorPopup.Hide();
          break;

        case ActionType.WGUI_SHOW_LOGIN_POPUP:
          WorldGUI.me.pbemLoginPopup.Show();
          break;

        case ActionType.WGUI_HIDE_LOGIN_POPUP:
          WorldGUI.me.pbemLoginPopup.Hide();
          break;

        case ActionType.WGUI_MARK_LOGIN_DOESNT_EXISTS:
          WorldGUI.me.pbemLoginPopup.MarkLogin("pbem_login_login_doesnt_exists");
          break;

        case ActionType.WGUI_MARK_INCORRECT_PASSWORD:
          WorldGUI.me.pbemLoginPopup.MarkPassword("pbem_login_incorrect_password");
          break;

        case ActionType.CALL_CONNECT:
          // CALL_ cases go through the singleton instance, which holds the listener and the
          // session state that the requests read.
          Singleton<UnityPBEMClient>.Me.ConnectCall();
          break;

        case ActionType.CALL_RECONNECT:
          Singleton<UnityPBEMClient>.Me.ReConnectCall();
          break;

        case ActionType.CALL_LOGIN_TO_SERVER:
          Singleton<UnityPBEMClient>.Me.LoginToServerCall();
          break;

        case ActionType.CALL_LOGIN_PLAYER_TO_GAME_SERVER:
          // obj[0] is the login and obj[1] the password.
          Singleton<UnityPBEMClient>.Me.LoginPlayerToGameServerCall((string)obj[0], (string)obj[1]);
          break;

        case ActionType.CALL_AUTO_LOGIN_PLAYER_TO_GAME_SERVER:
          Singleton<UnityPBEMClient>.Me.AutoLoginPlayerToGameServerCall();
          break;

        case ActionType.CALL_REGISTER_PLAYER:
          // Expected order is login, password, email; RegisterCall places them in the order
          // PlayerRegistration takes.
          Singleton<UnityPBEMClient>.Me.RegisterCall((string)obj[0], (string)obj[1], (string)obj[2]);
          break;

        case ActionType.CALL_FILL_SESSIONS_LIST:
          Singleton<UnityPBEMClient>.Me.FillSessionsListCall();
          break;

        case ActionType.CALL_FILL_SESSION_DETAIL:
          // The cast unboxes, so it needs a boxed uint: an int such as 5 fails with
          // InvalidCastException, so pass 5u.
          Singleton<UnityPBEMClient>.Me.FillSessionDetailCall((uint)obj[0]);
          break;

        case ActionType.CALL_SEND_NEW_SESSION:
          // Expects the FullSessionDetail, as built by GetFullSessionDetail, followed by a file
          // name.
          Singleton<UnityPBEMClient>.me.SendNewSessionCall((FullSessionDetail)obj[0], (string)obj[1]);
          break;

        case ActionType.CALL_SEND_SAVE_NEW:
          Singleton<UnityPBEMClient>.Me.SendNewSaveCall();
          break;

        case ActionType.CALL_LOCK_SESSION:
          Singleton<UnityPBEMClient>.Me.LockSessionCall((uint)obj[0]);
          break;

        case ActionType.CALL_JOIN_SESSION:
          // Expects the session id as a uint, then the SlotInfo to take (for example from
          // GetSlotInfo), then a file name.
          Singleton<UnityPBEMClient>.Me.JoinSessionCall((uint)obj[0], (SlotInfo)obj[1], (string)obj[2]);
          break;

        case ActionType.CALL_SEND_SAVE_JOIN:
          Singleton<UnityPBEMClient>.Me.SendJoinSaveCall();
          break;

        case ActionType.CALL_UNLOCK_SESSION:
          Singleton<UnityPBEMClient>.Me.UnLockSessionCall();
          break;

        case ActionType.CALL_SEND_SAVE_UPDATE:
          Singleton<UnityPBEMClient>.Me.SendUpdateSaveCall();
          break;

        case ActionType.CALL_UPDATE_SESSION:
          // obj[0] is the save file name the server gave.
          Singleton<UnityPBEMClient>.Me.UpdateSessionCall((string)obj[0]);
          break;
      }
    }
  }

  /// <summary>
  /// While this is true, a call to Update returns without draining; EnqueueAction raises it around
  /// each enqueue.
  /// </summary>
  private bool saveSemaphore = false;
  /// <summary>
  /// Passed to every request made after connecting, so it must hold the server's code before those
  /// CALL_ actions run.
  /// </summary>
  public uint connectionSessionCode;
  /// <summary>
  /// Its id selects the session for UpdateSessionCall and UnLockSessionCall.
  /// </summary>
  public ShortSessionInfo claimedSession;
  public FullSessionDetail newSessionDetail;
  /// <summary>
  /// Read by GetFullSessionDetail and GetSlotInfo, so it must be set before either is called.
  /// </summary>
  public FullPlayerInfo loggedPlayer;
  /// <summary>
  /// Save data used by all three SendSave calls. Each call disposes it right after sending, so
  /// every save needs a fresh stream.
  /// </summary>
  public MemoryStream memoryStream;
  public static bool mainMenu = false;
  public static bool verboseEnabled = false;
  private UnityPBEMClientListener listener;
  /// <summary>
  /// Guarded by a lock, so enqueuing and draining can happen on different threads.
  /// </summary>
  private Queue<UnityPBEMClientAction> actions = new Queue<UnityPBEMClientAction>();

  /// <summary>
  /// Must run before any CALL_ action. Every request passes listener methods, and Init receives the
  /// exception and verbose callbacks here.
  /// </summary>
  public void RegisterCallbacks(UnityPBEMClientListener listener)
  {
    this.listener = listener;
    ZenleNo.PBEMClient.Init(listener.ExceptionCallback, listener.Verbose);
  }

  /// <summary>
  /// Builds the session record that CALL_SEND_NEW_SESSION expects, from the new-game settings and
  /// the logged player. Numeric settings are cast to byte, which keeps only the low eight bits, so
  /// 300 becomes 44.
  /// </summary>
  public static FullSessionDetail GetFullSessionDetail(NewGameParams gameParams, string password, string name, int joinTime, int turnTime, int downloadLimit,
    int turnSkipCount)
  {
    FullSessionDetail returnClass = new FullSessionDetail();
    // Unix-epoch time in milliseconds, truncated toward zero by the cast to long.
    returnClass.createTime = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
    returnClass.freeSlotCount = (byte)gameParams.PBEMFreeSlotsCount;
    returnClass.slotCount = (byte)gameParams.PBEMSlotsCount;
    // Any non-empty password marks the session locked.
    returnClass.isLocked = !string.IsNullOrEmpty(password);
    returnClass.downloadSaveLimit = (byte)downloadLimit;
    returnClass.joinTime = (byte)joinTime;
    returnClass.name = name;
    returnClass.passwordHash = password;
    returnClass.turnSkipCount = (byte)turnSkipCount;
    returnClass.turnTime = (byte)turnTime;
    returnClass.creatorInfo = new ShortPlayerInfo();
    returnClass.creatorInfo.playerId = Singleton<UnityPBEMClient>.Me.loggedPlayer.id;
    returnClass.creatorInfo.playerName = Singleton<UnityPBEMClient>.Me.loggedPlayer.name;

    // Creates one slot per slotCount, so gameParams.players needs at least that many entries. A
    // taken slot records the player's pbemId, with MAIN_PLAYER when controledByPlayer is set and
    // PLAYER otherwise; a free slot only gets FREE. For example, slotCount 3 with players[2] free
    // gives orderIds 0, 1 and 2, with slot 2 FREE.
    returnClass.slots = new SlotInfo[returnClass.slotCount];
    for (int i = 0; i < returnClass.slotCount; i++)
    {
      returnClass.slots[i] = new SlotInfo();
      returnClass.slots[i].orderId = (byte)i;
      if (gameParams.players[i].freeSlot == false)
      {
        returnClass.slots[i].playerId = gameParams.players[i].pbemId;
        returnClass.slots[i].State = gameParams.players[i].controledByPlayer ? SlotState.MAIN_PLAYER : SlotState.PLAYER;
      }
      else
        returnClass.slots[i].State = SlotState.FREE;
    }

    return returnClass;
  }

  /// <summary>
  /// Slot claim for the logged player at the current slot order id, in the form CALL_JOIN_SESSION
  /// expects.
  /// </summary>
  public static SlotInfo GetSlotInfo(NewGameParams gameParams)
  {
    return new SlotInfo
    {
      playerId = Singleton<UnityPBEMClient>.Me.loggedPlayer.id,
      orderId = gameParams.CurrentPlayerSlotOrderId
    };
  }

  public void Update()
  {
    if (saveSemaphore) 
      return;
    // Drains the whole queue in one call, because the loop runs until Count is 0. Actions that Do
    // enqueues along the way also run before Update returns.
    while (true)
    {
      UnityPBEMClientAction action;
      lock (actions)
      {
        if (actions.Count == 0)
          break;
        action = actions.Dequeue();
      }
      // Runs outside the lock, so GUI work or a network request never blocks enqueuers while it
      // runs.
      action.Do();
    }
  }

  /// <summary>
  /// Wraps the type and arguments in an action that a later Update runs; the arguments must match
  /// what that type's case in Do reads.
  /// </summary>
  public void EnqueueAction(ActionType actionType, params object[] obj)
  {
    saveSemaphore = true;
    lock (actions)
      actions.Enqueue(new UnityPBEMClientAction(actionType, obj));
    saveSemaphore = false;
  }

  /// <summary>
  /// Builds the follow-up items that the error popup actions accept after their message, e.g.
  /// EnqueueAction(ActionType.GUI_SHOW_ERROR_POPUP, msg, GetActionPair(ActionType.CALL_RECONNECT)).
  /// </summary>
  public static Pair<ActionType, object[]> GetActionPair(ActionType action, params object[] objects)
  {
    return new Pair<ActionType, object[]>(action,objects);
  }

  #region CALLS

  private void ConnectCall()
  {
    // Host and port are fixed here; the outcome arrives at the listener's ConnectCallback.
    PBEMClient.Connect("localhost", 1234, listener.ConnectCallback);
  }

  /// <summary>
  /// Drops any current connection before opening a new one with the same settings.
  /// </summary>
  private void ReConnectCall()
  {
    PBEMClient.Disconnect();
    ConnectCall();
  }

  private void LoginToServerCall()
  {
    // Like every request below, this passes ReceiveTimeoutCallback as the second handler alongside
    // the result callback.
    PBEMClient.LoginToServer(listener.LoginToServerCallback, listener.ReceiveTimeoutCallback);
  }

  /// <summary>
  /// Logs in with the entered login and password; the result goes to
  /// LoginPlayerToGameServerCallback.
  /// </summary>
  private void LoginPlayerToGameServerCall(string login, string password)
  {
    PBEMClient.LoginPlayerToGameServer(connectionSessionCode, LoginType.WASTELANDS_INTERACTIVE, login, password, GameType.WOM,
      0, listener.LoginPlayerToGameServerCallback, listener.ReceiveTimeoutCallback);
  }

  /// <summary>
  /// Uses the id from StatsAndAchievements.GetUserId as the login in place of entered credentials,
  /// and reports to a callback separate from the manual login.
  /// </summary>
  private void AutoLoginPlayerToGameServerCall()
  {
    PBEMClient.LoginPlayerToGameServer(connectionSessionCode, LoginType.STEAM, StatsAndAchievements.GetUserId().ToString(),
      string.Empty, GameType.WOM, 0, listener.AutoLoginPlayerToGameServerCallback, listener.ReceiveTimeoutCallback);
  }

  /// <summary>
  /// Sends the entered login together with the StatsAndAchievements user id, followed by the
  /// password and email.
  /// </summary>
  private void RegisterCall(string login, string password, string email)
  {
    PBEMClient.PlayerRegistration(connectionSessionCode, LoginType.STEAM, login, StatsAndAchievements.GetUserId().ToString(), password, email, listener.RegisterCallback, listener.ReceiveTimeoutCallback);
  }

  private void FillSessionsListCall()
  {
    PBEMClient.GetSessionList(connectionSessionCode, listener.FillSessionsListCallback, listener.ReceiveTimeoutCallback);
  }

  private void FillSessionDetailCall(uint sessionID)
  {
    PBEMClient.GetSessionDetail(connectionSessionCode, sessionID, listener.FillSessionDetailCallback, listener.ReceiveTimeoutCallback);
  }

  /// <summary>
  /// memoryStream must be filled before this runs; it is disposed as soon as SendSave returns.
  /// </summary>
  private void SendNewSaveCall()
  {
    PBEMClient.SendSave(memoryStream, listener.SendNewSaveCallback, listener.ReceiveTimeoutCallback);
    memoryStream.Dispose();
  }

  private void SendNewSessionCall(FullSessionDetail details, string fileName)
  {
    PBEMClient.SendNewSession(connectionSessionCode, details, fileName, listener.SendNewSessionCallback, listener.ReceiveTimeoutCallback);
  }

  private void LockSessionCall(uint sessionID)
  {
    PBEMClient.LockSession(connectionSessionCode, sessionID, listener.LockSessionCallback, listener.ReceiveTimeoutCallback);
  }

  private void JoinSessionCall(uint sessionID, SlotInfo slot, string fileName)
  {
    PBEMClient.JoinSession(connectionSessionCode, sessionID, slot, fileName, listener.JoinSessionCallback, listener.ReceiveTimeoutCallback);
  }

  /// <summary>
  /// Same stream handling as SendNewSaveCall, reported to the join callback.
  /// </summary>
  private void SendJoinSaveCall()
  {
    PBEMClient.SendSave(memoryStream, listener.SendJoinSaveCallback, listener.ReceiveTimeoutCallback);
    memoryStream.Dispose();
  }

  /// <summary>
  /// Same stream handling again, reported to the update callback.
  /// </summary>
  private void SendUpdateSaveCall()
  {
    PBEMClient.SendSave(memoryStream, listener.SendUpdateSaveCallback, listener.ReceiveTimeoutCallback);
    memoryStream.Dispose();
  }

  /// <summary>
  /// Needs claimedSession set; fileName comes from the CALL_UPDATE_SESSION arguments.
  /// </summary>
  private void UpdateSessionCall(string fileName)
  {
    PBEMClient.UpdateSession(connectionSessionCode, claimedSession.id, fileName, listener.UpdateSessionCallback, listener.ReceiveTimeoutCallback);
  }

  /// <summary>
  /// Also keyed on claimedSession.id, so the claimed session must still be set.
  /// </summary>
  private void UnLockSessionCall()
  {
    PBEMClient.UnLockSession(connectionSessionCode, claimedSession.id, listener.UnLockSessionCallback, listener.ReceiveTimeoutCallback);
  }

  #endregion
  #region saveload

  public void SingletonClean()
  {
  }

  #endregion 

  /// <summary>
  /// Closes the connection when this object is destroyed.
  /// </summary>
  void OnDestroy()
  {
    PBEMClient.Disconnect();
  }
}
