using System;

/// <summary>
/// Receives the PBEM client's results (UnityPBEMClient.RegisterCallbacks): the connect result,
/// each server reply as the object read and its type, timeouts, exceptions and log lines. The
/// replies arrive on network threads, so implementers queue their GUI work on UnityPBEMClient.
/// </summary>
public interface UnityPBEMClientListener
{
	void ExceptionCallback(Exception e);

	void ReceiveTimeoutCallback();

	void Verbose(string log);

	void ConnectCallback(ZenleNo.GeneralErrorCode err);

	void LoginToServerCallback(object data, Type type);

	void LoginPlayerToGameServerCallback(object data, Type type);

	void AutoLoginPlayerToGameServerCallback(object data, Type type);

	void RegisterCallback(object data, Type type);

	void FillSessionsListCallback(object data, Type type);

	void FillSessionDetailCallback(object data, Type type);

	void SendNewSaveCallback(object data, Type type);

	void SendNewSessionCallback(object data, Type type);

	void LockSessionCallback(object data, Type type);

	void JoinSessionCallback(object data, Type type);

	void SendJoinSaveCallback(object data, Type type);

	void UpdateSessionCallback(object data, Type type);

	void SendUpdateSaveCallback(object data, Type type);

	void UnLockSessionCallback(object data, Type type);
}
