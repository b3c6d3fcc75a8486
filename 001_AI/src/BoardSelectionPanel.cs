/*
 * Keeps one board button framed: selecting a button hides the previous button's frame and shows
 * the new one's.
 */
using UnityEngine;

public class BoardSelectionPanel : MainGUIGenericPanel
{
    public BoardSelectionButton lastButton;

    public void Select(BoardSelectionButton button)
    {
        if (lastButton != null)
        {
            lastButton.frame.enabled = false;
        }
        lastButton = button;
        button.frame.enabled = true;
    }
}
