/*
 * Click handler that closes the world map by calling WorldGlobal.CloseWorldMap with true.
 */
using UnityEngine;

public class WinLoseButton : MonoBehaviour {

    public void OnClick()
    {
        WorldGlobal.CloseWorldMap(true);
    }
}
