/*
 * Swaps between the register and login popups: with toLogin set it hides registration and shows
 * login, otherwise it does the reverse, always hiding before showing.
 */
using UnityEngine;

public class PBEMSwitchRegisterLoginButton : MonoBehaviour
{
    public bool toLogin;

    private void OnClick()
    {
        if (this.toLogin)
        {
            MainGUI.me.pbemRegisterPopup.Hide();
            MainGUI.me.pbemLoginPopup.Show();
        }
        else
        {
            MainGUI.me.pbemLoginPopup.Hide();
            MainGUI.me.pbemRegisterPopup.Show();
        }
    }
}
