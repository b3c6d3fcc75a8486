/*
 * Hides the hover sprite and leaves the load panel; outside the world it also reshows the main
 * panel.
 */
using UnityEngine;

public class BackLGMMButton : MonoBehaviour
{
  public UISprite hover;

  void OnClick()
  {
    hover.gameObject.SetActive(false);
    if (WorldGlobal.isInitialized)
      WorldGUI.me.loadGamePanel.BackFrom();
    else
    {
      MainGUI.me.loadGamePanel.BackFrom();
      MainGUI.me.mainPanel.Show();
    }
  }
}
