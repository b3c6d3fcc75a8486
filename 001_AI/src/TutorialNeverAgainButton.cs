/*
 * Check box that toggles the open tutorial window's neverAgain flag, which the window passes to
 * TutorialManager when it closes. Start clears the flag and tick; while unchecked, hovering
 * previews the tick, and clicking flips the flag and shows the tick only when set.
 */
using UnityEngine;

public class TutorialNeverAgainButton : MonoBehaviour
{
    public UISprite _Tick;

    void Start()
    {
        TutorialManager.activeTutorialWindow.neverAgain = false;
        _Tick.gameObject.SetActive(false);
    }

    void OnHover(bool isOver)
    {
        if (isOver && !TutorialManager.activeTutorialWindow.neverAgain)
        {
            // A widget collider is added on each hover-in while unchecked.
            NGUITools.AddWidgetCollider(gameObject);
            _Tick.gameObject.SetActive(true);
        }
        else if (!TutorialManager.activeTutorialWindow.neverAgain)
        {
            _Tick.gameObject.SetActive(false);
        }
    }

    void OnClick()
    {
        TutorialManager.activeTutorialWindow.neverAgain = !TutorialManager.activeTutorialWindow.neverAgain;
        if (TutorialManager.activeTutorialWindow.neverAgain)
        {
            _Tick.gameObject.SetActive(true);
        }
        else
        {
            _Tick.gameObject.SetActive(false);
        }
    }
}
