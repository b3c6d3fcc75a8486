/*
 * Refresh click: drops the selection, disables joining, queues clearing of the detail and rows,
 * then shows the loader and requests the session list again.
 */
using UnityEngine;

public class PBEMRefreshButton : MonoBehaviour{
	void OnClick() {
		MainGUI.me.pbemLobbyPanel.selectedEntry = null;
		MainGUI.me.pbemLobbyPanel.joinButton.Mode = PBEMJoinButton.PBEMJoinButtonMode.DISABLED;

		Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_CLEAR_DETAIL);
		Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_CLEAR_ENTRIES);

		Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOADER);
		Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_FILL_SESSIONS_LIST);
	}
}
