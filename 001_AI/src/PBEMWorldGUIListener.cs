/*
 * Turns network client callbacks on the world map into actions queued on UnityPBEMClient. A
 * connect success queues the server login, whose success stores the session code and queues an
 * automatic game-server login; a player reply there stores the logged player and releases
 * WaitForFullReconectEnd. Failures hide the loader and queue an error popup carrying two action
 * pairs, showing the loader and then reconnecting, or logging in to the server again after a
 * failed server login. A turn send runs save upload then session update, and WaitForSendEnd ends
 * when either finishes.
 */
using System;
using System.Collections;

public class PBEMWorldGUIListener : UnityEngine.MonoBehaviour, UnityPBEMClientListener
{
	/// <summary>
	/// Set by either game-server login callback on success; polled by WaitForFullReconectEnd.
	/// </summary>
	private bool waitForLoginToServerEnd;
	/// <summary>
	/// Set by UpdateSessionCallback or a failed save upload; polled by WaitForSendEnd.
	/// </summary>
	private bool waitForSendEnd;

	private void Start()
	{
		UnityPBEMClient.mainMenu = false;
		Singleton<UnityPBEMClient>.Me.RegisterCallbacks(this);
	}

	/// <summary>
	/// Clears the flag on entry, then yields one frame at a time until a login succeeds; it has no
	/// timeout, and a success reported before it starts is lost to the reset.
	/// </summary>
	public IEnumerator WaitForFullReconectEnd()
	{
		this.waitForLoginToServerEnd = false;
		while (!this.waitForLoginToServerEnd)
		{
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Waits until waitForSendEnd is set, by the session update's answer (or a failed send).
	/// </summary>
	public IEnumerator WaitForSendEnd()
	{
		// The reset on entry means it must start before the send, or an early answer is cleared.
		this.waitForSendEnd = false;
		while (!this.waitForSendEnd)
		{
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Logs only when verbose output is enabled on the client.
	/// </summary>
	public void Verbose(string log)
	{
		if (UnityPBEMClient.verboseEnabled)
		{
			UnityEngine.Debug.Log(log);
		}
	}

	/// <summary>
	/// Any client exception is logged and turned into the pbem_err_exception popup.
	/// </summary>
	public void ExceptionCallback(System.Exception e)
	{
		UnityEngine.Debug.Log(e);
		Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOADER, new object[0]);
		Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_ERROR_POPUP, new object[]
		{
			"pbem_err_exception",
			UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.WGUI_SHOW_LOADER, null),
			UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT, null)
		});
	}

	/// <summary>
	/// A receive timeout is handled like an exception, with its own popup key.
	/// </summary>
	public void ReceiveTimeoutCallback()
	{
		Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOADER, new object[0]);
		Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_ERROR_POPUP, new object[]
		{
			"pbem_err_receiveTimeout",
			UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.WGUI_SHOW_LOADER, null),
			UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT, null)
		});
	}

	/// <summary>
	/// Only NO_ERROR moves on to the server login; any other code shows the connect error popup.
	/// </summary>
	public void ConnectCallback(ZenleNo.GeneralErrorCode err)
	{
		if (err == ZenleNo.GeneralErrorCode.NO_ERROR)
		{
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_LOGIN_TO_SERVER, new object[0]);
		}
		else
		{
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOADER, new object[0]);
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_ERROR_POPUP, new object[]
			{
				"pbem_err_connect_to_server",
				UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.WGUI_SHOW_LOADER, null),
				UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT, null)
			});
		}
	}

	/// <summary>
	/// A reply of any type other than GeneralResponsePacket counts as a connection error.
	/// </summary>
	public void LoginToServerCallback(object obj, Type t)
	{
		if (t == typeof(ZenleNo.GeneralResponsePacket))
		{
			ZenleNo.GeneralResponsePacket generalResponsePacket = (ZenleNo.GeneralResponsePacket)obj;
			if (generalResponsePacket.MessageCode == ZenleNo.GeneralErrorCode.NO_ERROR)
			{
				// The packet's additionalInfo is stored as the session code before the game-server
				// auto-login is queued.
				Singleton<UnityPBEMClient>.Me.connectionSessionCode = generalResponsePacket.additionalInfo;
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_AUTO_LOGIN_PLAYER_TO_GAME_SERVER, new object[0]);
			}
			else
			{
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOADER, new object[0]);
				// A failed server login retries the server login itself rather than a full
				// reconnect.
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_ERROR_POPUP, new object[]
				{
					"pbem_err_login_to_server",
					UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.WGUI_SHOW_LOADER, null),
					UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_LOGIN_TO_SERVER, null)
				});
			}
		}
		else
		{
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOADER, new object[0]);
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_ERROR_POPUP, new object[]
			{
				"pbem_err_connection",
				UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.WGUI_SHOW_LOADER, null),
				UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT, null)
			});
		}
	}

	/// <summary>
	/// A FullPlayerInfo stores the player, hides the login popup and ends the reconnect wait; an
	/// unknown user or wrong password reopens the login popup with that field marked instead of an
	/// error popup.
	/// </summary>
	public void LoginPlayerToGameServerCallback(object data, Type type)
	{
		if (type == typeof(ZenleNo.FullPlayerInfo))
		{
			Singleton<UnityPBEMClient>.Me.loggedPlayer = (ZenleNo.FullPlayerInfo)data;
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOGIN_POPUP, new object[0]);
			this.waitForLoginToServerEnd = true;
		}
		else if (type == typeof(ZenleNo.GeneralResponsePacket))
		{
			ZenleNo.GeneralResponsePacket generalResponsePacket = (ZenleNo.GeneralResponsePacket)data;
			if (generalResponsePacket.MessageCode == ZenleNo.GeneralErrorCode.USER_DOESNT_EXISTS)
			{
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOADER, new object[0]);
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_LOGIN_POPUP, new object[0]);
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_MARK_LOGIN_DOESNT_EXISTS, new object[0]);
			}
			else if (generalResponsePacket.MessageCode == ZenleNo.GeneralErrorCode.WRONG_PASSWORD)
			{
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOADER, new object[0]);
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_LOGIN_POPUP, new object[0]);
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_MARK_INCORRECT_PASSWORD, new object[0]);
			}
			else
			{
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOADER, new object[0]);
				Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_ERROR_POPUP, new object[]
				{
					"pbem_err_login",
					UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.WGUI_SHOW_LOADER, null),
					UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT, null)
				});
			}
		}
		else
		{
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOADER, new object[0]);
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_ERROR_POPUP, new object[]
			{
				"pbem_err_connection",
				UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.GUI_SHOW_LOADER, null),
				UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT, null)
			});
		}
	}

	/// <summary>
	/// Unlike the manual login, every non-player reply here becomes a connection error, and the
	/// reconnect wait stays unfinished.
	/// </summary>
	public void AutoLoginPlayerToGameServerCallback(object obj, Type t)
	{
		if (t == typeof(ZenleNo.FullPlayerInfo))
		{
			Singleton<UnityPBEMClient>.Me.loggedPlayer = (ZenleNo.FullPlayerInfo)obj;
			this.waitForLoginToServerEnd = true;
		}
		else
		{
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_HIDE_LOADER, new object[0]);
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_ERROR_POPUP, new object[]
			{
				"pbem_err_connection",
				UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.WGUI_SHOW_LOADER, null),
				UnityPBEMClient.GetActionPair(UnityPBEMClient.ActionType.CALL_RECONNECT, null)
			});
		}
	}

	/// <summary>
	/// This and the other empty callbacks ignore their results on the world map.
	/// </summary>
	public void RegisterCallback(object data, Type type)
	{
	}

	public void FillSessionsListCallback(object data, Type type)
	{
	}

	public void FillSessionDetailCallback(object data, Type type)
	{
	}

	public void SendNewSessionCallback(object data, Type type)
	{
	}

	public void SendNewSaveCallback(object data, Type type)
	{
	}

	public void LockSessionCallback(object data, Type type)
	{
	}

	public void JoinSessionCallback(object data, Type type)
	{
	}

	public void SendJoinSaveCallback(object data, Type type)
	{
	}

	/// <summary>
	/// Whatever the answer, the send is over: this ends WaitForSendEnd, so the turn's end goes on.
	/// </summary>
	public void UpdateSessionCallback(object data, Type type)
	{
		this.waitForSendEnd = true;
	}

	/// <summary>
	/// Once the save is stored, the session is updated with the file name the server gave.
	/// </summary>
	public void SendUpdateSaveCallback(object data, Type type)
	{
		if (type == typeof(ZenleNo.GeneralResponsePacket) && ((ZenleNo.GeneralResponsePacket)data).MessageCode == ZenleNo.GeneralErrorCode.OK)
		{
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_UPDATE_SESSION, new object[] { ((ZenleNo.GeneralResponsePacket)data).additionalText });
		}
		else
		{
			// Any other reply ends the send wait at once, so no session update follows.
			this.waitForSendEnd = true;
		}
	}

	public void UnLockSessionCallback(object data, Type type)
	{
	}
}
