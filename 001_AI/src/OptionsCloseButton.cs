/// <summary>
/// Closes the parent window through CloseWindow, then deactivates the parent object.
/// </summary>
public class OptionsCloseButton : UnityEngine.MonoBehaviour
{
	private void OnClick()
	{
		base.transform.parent.gameObject.GetComponent<GenericGUIWindow>().CloseWindow();
		base.transform.parent.gameObject.SetActive(false);
	}
}
