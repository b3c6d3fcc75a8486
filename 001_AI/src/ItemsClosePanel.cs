/*
 * Close button for the items window that first refreshes the magic panel's balls if that panel is
 * open.
 */
using UnityEngine;

public class ItemsClosePanel : MonoBehaviour 
{
    void OnClick()
    {
        if (WorldGlobal.gui.magicPanel.gameObject.activeSelf)
        {
            WorldGlobal.gui.magicPanel.GetComponent<PowerSplitManager>().RefreshBalls();
        }
        WorldGUI.items.CloseWindow();
    }
}
