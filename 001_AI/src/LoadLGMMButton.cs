/*
 * Starts the LoadGamePanel load coroutine, hosted by the SaveLoadManager singleton.
 */
using UnityEngine;

public class LoadLGMMButton : MonoBehaviour
{
  public UISprite hover;

  void OnClick()
  {
    Singleton<SaveLoadManager>.Me.StartCoroutine(LoadGamePanel.me.Load());
  }
}
