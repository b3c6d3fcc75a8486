/*
 * Runs the player registration form: Show wires the inputs' selection callback, and Register
 * validates the fields and, when they pass, enqueues a register call on UnityPBEMClient with
 * login, password and email. Each field has a sprite showing either an "active_writing" highlight
 * while it is edited or an "unavailable_name" error mark, and error marks survive focus changes so
 * the failed field stays visible. MarkLogin and MarkEmail flag a field and put a message, looked
 * up by key, into errLabel.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class PBEMRegisterPopup : MonoBehaviour
{
    public UIInput login;

    public UIInput password;

    public UIInput rpassword;

    public UIInput email;

    public UISprite loginSprite;

    public UISprite passwordSprite;

    public UISprite rpasswordSprite;

    public UISprite emailSprite;

    public UILabel errLabel;

    public PBEMSwitchRegisterLoginButton switchButton;

    /// <summary>
    /// The callbacks are assigned, not added, so showing the popup again replaces the earlier
    /// handlers; the error label starts empty and the switch button is hidden while this popup is
    /// open.
    /// </summary>
    public void Show()
    {
        this.gameObject.SetActive(true);
        this.login.onSelect = OnInputSelect;
        this.password.onSelect = this.OnInputSelect;
        this.rpassword.onSelect = this.OnInputSelect;
        this.email.onSelect = this.OnInputSelect;
        this.errLabel.text = string.Empty;
        this.switchButton.gameObject.SetActive(false);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        this.errLabel.text = string.Empty;
    }

    /// <summary>
    /// Only checks that both password fields match; two empty fields count as a match.
    /// </summary>
    public bool PasswordCheck()
    {
        return this.rpassword.text == this.password.text;
    }

    public bool EmailCheck()
    {
        var str = this.email.text;
        var rx = new Regex("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,3})+)$");
        return rx.Match(str).Success;
    }

    /// <summary>
    /// Checks run in order and stop at the first failure: a password mismatch marks both password
    /// sprites, otherwise those marks are cleared before the email check, so corrected passwords
    /// lose their mark even when the email then fails. The login mark is cleared only when both
    /// checks pass, just before the request is queued.
    /// </summary>
    public void Register()
    {
        if (!this.PasswordCheck())
        {
            this.passwordSprite.enabled = true;
            this.rpasswordSprite.enabled = true;

            this.passwordSprite.spriteName = "unavailable_name";
            this.rpasswordSprite.spriteName = "unavailable_name";
            this.errLabel.text = Localization.Localize("pbem_register_diff_pass");
            return;
        }
        this.passwordSprite.spriteName = string.Empty;
        this.passwordSprite.enabled = false;
        this.rpasswordSprite.spriteName = string.Empty;
        this.rpasswordSprite.enabled = false;
        if (!this.EmailCheck())
        {
            this.MarkEmail("pbem_register_wrong_email");
            return;
        }
        this.emailSprite.spriteName = string.Empty;
        this.emailSprite.enabled = false;
        this.errLabel.text = string.Empty;
        this.loginSprite.spriteName = string.Empty;
        this.loginSprite.enabled = false;
        UnityPBEMClient.Me.EnqueueAction(
            UnityPBEMClient.ActionType.CALL_REGISTER_PLAYER,
            this.login.text,
            this.password.text,
            this.email.text);
    }

    /// <summary>
    /// Flags the login field with the error mark and shows the message for key; Register clears
    /// this mark after its next successful validation.
    /// </summary>
    public void MarkLogin(string key)
    {
        this.loginSprite.enabled = true;
        this.loginSprite.spriteName = "unavailable_name";
        this.errLabel.text = Localization.Localize(key);
    }

    public void MarkEmail(string key)
    {
        this.emailSprite.enabled = true;
        this.emailSprite.spriteName = "unavailable_name";
        this.errLabel.text = Localization.Localize(key);
    }

    /// <summary>
    /// Highlights the field that gained focus and hides the sprites of the other three, except
    /// those currently showing the error mark, so failed fields stay marked while another one is
    /// edited. Selecting a marked field replaces its error mark with the highlight.
    /// </summary>
    private void OnInputSelect(UIInput current)
    {
        if (this.login == current)
        {
            this.loginSprite.enabled = true;
            this.loginSprite.spriteName = "active_writing";
            if (this.passwordSprite.spriteName != "unavailable_name")
            {
                this.passwordSprite.enabled = false;
            }
            if (this.rpasswordSprite.spriteName != "unavailable_name")
            {
                this.rpasswordSprite.enabled = false;
            }
            if (this.emailSprite.spriteName != "unavailable_name")
            {
                this.emailSprite.enabled = false;
            }
        }
        if (this.password == current)
        {
            this.passwordSprite.enabled = true;
            this.passwordSprite.spriteName = "active_writing";
            if (this.loginSprite.spriteName != "unavailable_name")
            {
                this.loginSprite.enabled = false;
            }
            if (this.rpasswordSprite.spriteName != "unavailable_name")
            {
                this.rpasswordSprite.enabled = false;
            }
            if (this.emailSprite.spriteName != "unavailable_name")
            {
                this.emailSprite.enabled = false;
            }
        }

        if (this.rpassword == current)
        {
            this.rpasswordSprite.enabled = true;
            this.rpasswordSprite.spriteName = "active_writing";
            if (this.loginSprite.spriteName != "unavailable_name")
            {
                this.loginSprite.enabled = false;
            }
            if (this.passwordSprite.spriteName != "unavailable_name")
            {
                this.passwordSprite.enabled = false;
            }
            if (this.emailSprite.spriteName != "unavailable_name")
            {
                this.emailSprite.enabled = false;
            }
        }

        if (this.email == current)
        {
            this.emailSprite.enabled = true;
            this.emailSprite.spriteName = "active_writing";
            if (this.loginSprite.spriteName != "unavailable_name")
            {
                this.loginSprite.enabled = false;
            }
            if (this.passwordSprite.spriteName != "unavailable_name")
            {
                this.passwordSprite.enabled = false;
            }
            if (this.rpasswordSprite.spriteName != "unavailable_name")
            {
                this.rpasswordSprite.enabled = false;
            }
        }
    }
}
