/*
 * Opens the load-game panel: in the world directly, otherwise hiding the main panel first.
 */
using UnityEngine;

public class LoadGameMMButton : MonoBehaviour
{
  void OnClick()
  {
    if (WorldGlobal.isInitialized)
      StartCoroutine(WorldGUI.me.loadGamePanel.Show());
    else
    {
      MainGUI.me.mainPanel.Hide(false);
      MainGUI.me.StartCoroutine(MainGUI.me.loadGamePanel.Show());
    }
  }
}
