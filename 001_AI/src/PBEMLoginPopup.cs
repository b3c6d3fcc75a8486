/*
 * Drives a login popup. Show fills the fields from remembered values and, when remembering was
 * checked, logs in at once. LogIn checks that both fields are filled, stores them as the
 * remembered values and queues a loader action and then a login call on the shared client.
 * MarkLogin and MarkPassword flag a field as unavailable, and that flag keeps its sprite visible
 * while the other field is being edited.
 */
using UnityEngine;

public class PBEMLoginPopup : MonoBehaviour {
    
    public UIInput login;
    public UIInput password;
    public UISprite loginSprite;
    public UISprite passwordSprite;

    public PBEMSwitchRegisterLoginButton switchButton;

    public UICheckbox rememberCheckbox;

    public string rememberLogin;
    public string rememberPassword;
    public bool rememberLoginCheck;

    public UILabel errLabel;

    public void Show() {

        errLabel.text = string.Empty;
        // When remembering is on, the popup's visibility is left unchanged, because LogIn runs
        // below without any user input.
        if (!rememberLoginCheck) gameObject.SetActive(true);

        switchButton.gameObject.SetActive(false);
        if (!UnityPBEMClient.mainMenu) switchButton.gameObject.SetActive(false);

        login.text = rememberLogin;

        rememberCheckbox.isChecked = rememberLoginCheck;

        if (rememberLoginCheck) {
            
            password.text = rememberPassword;
            LogIn();

        } else password.text = string.Empty;
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public bool CheckLogIn() {
        if (string.IsNullOrEmpty(login.text) || string.IsNullOrEmpty(password.text)) {
            errLabel.text = Localization.Localize("pbem_login_wrongData");
            return false;
        }

        return true;
    }

    public void LogIn() {
        // The checkbox is read before validation, so its state is kept even when the check fails
        // and nothing is sent.
        rememberLoginCheck = rememberCheckbox.isChecked;
        if (CheckLogIn()) {

            rememberLogin = login.text;
            rememberPassword = password.text;

            // Main menu and in-game screens use different loader actions; either one is queued
            // ahead of the login call.
            if (UnityPBEMClient.mainMenu)
                UnityPBEMClient.Me.EnqueueAction(UnityPBEMClient.ActionType.GUI_SHOW_LOADER);
            else UnityPBEMClient.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_LOADER);

            UnityPBEMClient.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_LOGIN_PLAYER_TO_GAME_SERVER, login.text, password.text);
        }
    }

    public void MarkLogin(string key) {
        loginSprite.enabled = true;
        loginSprite.spriteName = "unavailable_name";
        errLabel.text = Localization.Localize(key);
    }

    public void MarkPassword(string key) {
        passwordSprite.enabled = true;
        passwordSprite.spriteName = "unavailable_name";
        errLabel.text = Localization.Localize(key);
    }

    private void OnInputSelect(UIInput current) {
        if (login == current) {
            loginSprite.enabled = true;
            loginSprite.spriteName = "active_writing";

            // A field marked unavailable keeps its error sprite when the other field is selected;
            // only an ordinary highlight is hidden.
            if (passwordSprite.spriteName != "unavailable_name") passwordSprite.enabled = false;
        }

        if (password == current) {
            passwordSprite.enabled = true;
            passwordSprite.spriteName = "active_writing";

            if (loginSprite.spriteName != "unavailable_name") loginSprite.enabled = false;
        }
    }
}
