/*
 * Opens the save panel, but only once the world is initialized.
 */
using UnityEngine;

public class SaveGameMenuButton : MonoBehaviour
{
  void OnClick()
  {
    if (WorldGlobal.isInitialized)
      StartCoroutine(WorldGUI.me.saveGamePanel.Show());
  }
}
