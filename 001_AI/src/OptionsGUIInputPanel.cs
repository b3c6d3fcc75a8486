/// <summary>
/// Generic panel with no members of its own, held by OptionsGUI as its input settings panel.
/// </summary>
public class OptionsGUIInputPanel : MainGUIGenericPanel
{
	public OptionsGUIInputPanel()
	{
	}
}
