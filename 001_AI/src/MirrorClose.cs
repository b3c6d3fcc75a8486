/*
 * Closes the mirror window when this object is clicked.
 */
using UnityEngine;

public class MirrorClose : MonoBehaviour
{
    void OnClick()
    {
        WorldGUI.mirrorManager.CloseWindow();

    }
}
