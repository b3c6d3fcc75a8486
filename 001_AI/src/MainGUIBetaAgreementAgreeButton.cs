/*
 * Saves betaAgreement as 1, closes the agreement object two levels up and shows the main panel.
 */
using UnityEngine;

public class MainGUIBetaAgreementAgreeButton : MonoBehaviour
{
    void OnClick()
    {
        PlayerPrefs.SetInt("betaAgreement", 1);

        transform.parent.parent.gameObject.SetActive(false);
        MainGUI.me.mainPanel.Show();
    }
}
