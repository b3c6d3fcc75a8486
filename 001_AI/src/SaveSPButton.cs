/*
 * Shows or hides this button and, when clicked, starts the save panel's save coroutine.
 */
using UnityEngine;

public class SaveSPButton : MonoBehaviour
{
public UISprite hover;

public void Show(bool state)
{
			this.gameObject.SetActive(state);
}

private void OnClick()
{
// Running the coroutine on the SaveLoadManager lets it continue even if this button is
// deactivated.
Singleton<SaveLoadManager>.Me.StartCoroutine(SaveGamePanel.me.Save());
}
}
