/// <summary>
/// Opens the mirror window on click when CheckWindows allows it.
/// </summary>
public class MirrorOpen : MainGUIGenericButton
{
	public override void OnClick()
	{
		if (CheckWindows(WorldGUI.mirrorManager.gameObject.GetComponent<GenericGUIWindow>()))
		{
			WorldGUI.mirrorManager.OpenWindow();
		}
	}
}
