/*
 * Shows the end-of-game screen: Activate turns on the main container, then sets a localized win or
 * lose status text and activates the matching object.
 */
using UnityEngine;

public class WinLoseManager : MonoBehaviour {

    public GameObject win;

    public GameObject lose;

    public GameObject main;

    public UILabel statusLabel;

    public void Activate(bool won)
    {
        main.SetActive(true);

        if(won)
        {
            statusLabel.text = Localization.Localize("gameOver_win");
            win.SetActive(true);
        }
        else
        {
            statusLabel.text = Localization.Localize("gameOver_lose");
            lose.SetActive(true);
        }
    }
}
