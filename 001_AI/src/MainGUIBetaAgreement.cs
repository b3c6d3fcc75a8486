/*
 * Shows the agreement on start with the main panel hidden, unless the PlayerPrefs key
 * betaAgreement is already 1, which goes straight to the main panel.
 */
using UnityEngine;

public class MainGUIBetaAgreement : MonoBehaviour
{
    void Start()
    {
        MainGUI.me.mainPanel.Hide(true);

        int wasAccepted = PlayerPrefs.GetInt("betaAgreement");

        if (wasAccepted == 1)
        {
            gameObject.SetActive(false);
            MainGUI.me.mainPanel.Show();
         }
    }
}
