/*
 * Clicking closes the open tutorial window, passing on its never-again choice.
 */
using UnityEngine;

public class TutorialCloseButton : MonoBehaviour {

    private void OnClick()
    {
        TutorialManager.activeTutorialWindow.CloseWindow();
    }
}
