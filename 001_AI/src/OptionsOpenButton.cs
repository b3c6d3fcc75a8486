/// <summary>
/// Activates the options window on click, then calls its OpenWindow.
/// </summary>
public class OptionsOpenButton : UnityEngine.MonoBehaviour
{
	private void OnClick()
	{
		WorldGUI.options.gameObject.SetActive(true);
		WorldGUI.options.OpenWindow();
	}
}
