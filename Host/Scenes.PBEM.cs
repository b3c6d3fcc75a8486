using System;
using UnityEngine;

/// <summary>
/// The play-by-e-mail panels: in the menu the PBEM panel with its lobby (the sessions' grid, the
/// detail, join, create, refresh and back), the login, register, error and send-game popups; in
/// the world the listener of the client, its login and error popups.
/// </summary>
public static partial class Scenes
{
	/// <summary>The menu's PBEM panel (MainGUIPBEMButton opens it), its lobby and popups.</summary>
	static void PBEM(SceneLoader s, GameObject root, MainGUI gui)
	{
		GameObject pp = s.Child(root, "pbemPanel", typeof(PBEMPanel));
		PBEMPanel panel = pp.GetComponent<PBEMPanel>();
		gui.pbemPanel = panel;
		s.StartOff(pp);
		panel.menuParent = s.Child(pp, "Menu").transform;
		panel.start = s.Child(pp, "start").transform;

		GameObject lo = s.Child(root, "pbemLobbyPanel", typeof(PBEMLobbyPanel));
		PBEMLobbyPanel lobby = lo.GetComponent<PBEMLobbyPanel>();
		gui.pbemLobbyPanel = lobby;
		s.StartOff(lo);
		MainGUITopMenuButton lobbyTab = Tab(s, panel, "PBEMLobbyTab", typeof(MainGUITopMenuButton), lobby);
		panel.buttons = new[] { lobbyTab };
		panel.panels = new MainGUIGenericPanel[] { lobby };

		lobby.sessionsGrid = s.Child(lo, "sessionsGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		lobby.sessionEntryTemplate = SessionEntry(s);
		lobby.sessionDetailLabel = s.Child(lo, "sessionDetailLabel", typeof(UILabel)).GetComponent<UILabel>();
		GameObject join = s.Child(lo, "PBEMJoinButton", typeof(PBEMJoinButton), typeof(UILabel), typeof(BoxCollider));
		lobby.joinButton = join.GetComponent<PBEMJoinButton>();
		lobby.joinButton.bg = s.Child(join, "bg", typeof(UISprite)).GetComponent<UISprite>();
		lobby.joinPasswordInput = PBEMInput(s, lo, "joinPasswordInput");
		s.Child(lo, "PBEMCreateButton", typeof(PBEMCreateButton), typeof(UILabel), typeof(BoxCollider));
		s.Child(lo, "PBEMRefreshButton", typeof(PBEMRefreshButton), typeof(UILabel), typeof(BoxCollider));
		Back(s, lo, false);

		// The login popup; each popup's switch button leads to the other one.
		PBEMLoginPopup login = LoginPopup(s, root);
		gui.pbemLoginPopup = login;
		GameObject lp = login.gameObject;
		PBEMSwitchRegisterLoginButton toRegister = s.Child(lp, "PBEMSwitchRegisterLoginButton", typeof(PBEMSwitchRegisterLoginButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<PBEMSwitchRegisterLoginButton>();
		Back(s, lp, true);

		GameObject rp = s.Child(root, "pbemRegisterPopup", typeof(PBEMRegisterPopup));
		PBEMRegisterPopup register = rp.GetComponent<PBEMRegisterPopup>();
		gui.pbemRegisterPopup = register;
		s.StartOff(rp);
		register.login = PBEMInput(s, rp, "login");
		register.password = PBEMInput(s, rp, "password");
		register.rpassword = PBEMInput(s, rp, "rpassword");
		register.email = PBEMInput(s, rp, "email");
		register.loginSprite = s.Child(rp, "loginSprite", typeof(UISprite)).GetComponent<UISprite>();
		register.passwordSprite = s.Child(rp, "passwordSprite", typeof(UISprite)).GetComponent<UISprite>();
		register.rpasswordSprite = s.Child(rp, "rpasswordSprite", typeof(UISprite)).GetComponent<UISprite>();
		register.emailSprite = s.Child(rp, "emailSprite", typeof(UISprite)).GetComponent<UISprite>();
		register.errLabel = s.Child(rp, "errLabel", typeof(UILabel)).GetComponent<UILabel>();
		s.Child(rp, "PBEMRegisterButton", typeof(PBEMRegisterButton), typeof(UILabel), typeof(BoxCollider));
		PBEMSwitchRegisterLoginButton toLogin = s.Child(rp, "PBEMSwitchRegisterLoginButton", typeof(PBEMSwitchRegisterLoginButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<PBEMSwitchRegisterLoginButton>();
		toLogin.toLogin = true;
		Back(s, rp, true);
		// A popup's Show hides its switchButton: each is given the other popup's switch, so the
		// one in the open popup stays to be clicked.
		login.switchButton = toLogin;
		register.switchButton = toRegister;

		GameObject ep = s.Child(root, "pbemErrorPopup", typeof(PBEMErrorPopup));
		gui.pbemErrorPopup = ErrorPopup(s, ep);

		GameObject sp = s.Child(root, "pbemSendGamePopup", typeof(PBEMSendGamePopup));
		PBEMSendGamePopup send = sp.GetComponent<PBEMSendGamePopup>();
		gui.pbemSendGamePopup = send;
		s.StartOff(sp);
		send.nameInput = PBEMInput(s, sp, "nameInput");
		send.passwordInput = PBEMInput(s, sp, "passwordInput");
		// The session's limits, filled with plain values the player may change.
		send.turnTimeInput = PBEMInput(s, sp, "turnTimeInput");
		send.turnTimeInput.text = "3";
		send.joinTimeInput = PBEMInput(s, sp, "joinTimeInput");
		send.joinTimeInput.text = "7";
		send.downloadLimitInput = PBEMInput(s, sp, "downloadLimitInput");
		send.downloadLimitInput.text = "3";
		send.skipCountInput = PBEMInput(s, sp, "skipCountInput");
		send.skipCountInput.text = "2";
		send.errLabel = s.Child(sp, "errLabel", typeof(UILabel)).GetComponent<UILabel>();
		s.Child(sp, "PBEMSendGameButton", typeof(PBEMSendGameButton), typeof(UILabel), typeof(BoxCollider));
	}

	/// <summary>The world's part: the client's listener (on from the start, it registers as it starts), the login and error popups.</summary>
	static void WorldPBEM(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		gui.pbemListener = s.Child(guiGO, "pbemListener", typeof(PBEMWorldGUIListener)).GetComponent<PBEMWorldGUIListener>();
		GameObject ep = s.Child(guiGO, "pbemErrorPopup", typeof(PBEMErrorPopup));
		gui.pbemErrorPopup = ErrorPopup(s, ep);
		PBEMLoginPopup login = LoginPopup(s, guiGO);
		gui.pbemLoginPopup = login;
		login.switchButton = s.Child(login.gameObject, "PBEMSwitchRegisterLoginButton", typeof(PBEMSwitchRegisterLoginButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<PBEMSwitchRegisterLoginButton>();
	}

	/// <summary>The login popup (switched off until shown): its inputs, their marks, the remember box, the error label and the login button.</summary>
	static PBEMLoginPopup LoginPopup(SceneLoader s, GameObject parent)
	{
		GameObject lp = s.Child(parent, "pbemLoginPopup", typeof(PBEMLoginPopup));
		PBEMLoginPopup login = lp.GetComponent<PBEMLoginPopup>();
		s.StartOff(lp);
		login.login = PBEMInput(s, lp, "login");
		login.password = PBEMInput(s, lp, "password");
		login.loginSprite = s.Child(lp, "loginSprite", typeof(UISprite)).GetComponent<UISprite>();
		login.passwordSprite = s.Child(lp, "passwordSprite", typeof(UISprite)).GetComponent<UISprite>();
		login.rememberCheckbox = s.Child(lp, "rememberCheckbox", typeof(UICheckbox), typeof(BoxCollider)).GetComponent<UICheckbox>();
		login.errLabel = s.Child(lp, "errLabel", typeof(UILabel)).GetComponent<UILabel>();
		s.Child(lp, "PBEMLoginButton", typeof(PBEMLoginButton), typeof(UILabel), typeof(BoxCollider));
		return login;
	}

	/// <summary>The error popup: its message and the retry button (shown when there is something to retry).</summary>
	static PBEMErrorPopup ErrorPopup(SceneLoader s, GameObject ep)
	{
		PBEMErrorPopup popup = ep.GetComponent<PBEMErrorPopup>();
		s.StartOff(ep);
		popup.errorLabel = s.Child(ep, "errorLabel", typeof(UILabel)).GetComponent<UILabel>();
		popup.retryButton = s.Child(ep, "retryButton", typeof(PBEMRetryButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<PBEMRetryButton>();
		return popup;
	}

	/// <summary>A row of the lobby's list: name, creator, state, four slots, the padlock and the background.</summary>
	static GameObject SessionEntry(SceneLoader s)
	{
		GameObject entry = s.Prefab("sessionEntryTemplate", typeof(PBEMSessionEntry), typeof(BoxCollider));
		PBEMSessionEntry e = entry.GetComponent<PBEMSessionEntry>();
		e.sessionName = s.Child(entry, "sessionName", typeof(UILabel)).GetComponent<UILabel>();
		e.sessionCreator = s.Child(entry, "sessionCreator", typeof(UILabel)).GetComponent<UILabel>();
		e.sessionState = s.Child(entry, "sessionState", typeof(UILabel)).GetComponent<UILabel>();
		e.slots = new UISprite[4];
		for (int i = 0; i < e.slots.Length; i++) e.slots[i] = s.Child(entry, "slot" + (i + 1), typeof(UISprite)).GetComponent<UISprite>();
		e.padlock = s.Child(entry, "padlock", typeof(UISprite)).GetComponent<UISprite>();
		e.background = s.Child(entry, "background", typeof(UISprite)).GetComponent<UISprite>();
		s.unset.Add("PBEMSessionEntry.desc");
		return entry;
	}

	static UIInput PBEMInput(SceneLoader s, GameObject parent, string name)
	{
		UIInput input = s.Child(parent, name, typeof(UIInput), typeof(BoxCollider)).GetComponent<UIInput>();
		input.label = s.Child(input.gameObject, "Label", typeof(UILabel)).GetComponent<UILabel>();
		return input;
	}

	/// <summary>The back button (with its hover sprite); a popup's keeps its hover.</summary>
	static void Back(SceneLoader s, GameObject parent, bool popup)
	{
		PBEMBackButton back = s.Child(parent, "PBEMBackButton", typeof(PBEMBackButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<PBEMBackButton>();
		back.popupButton = popup;
		s.Child(back.gameObject, "hover", typeof(UISprite));
	}
}
